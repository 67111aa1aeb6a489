/*
 * Rewrites a UI Text from its I2 Localize term whenever the object is enabled, passing the
 * translation through the configured rich text presets.
 */
using UnityEngine;
using UnityEngine.UI;

#region I2
using I2.Loc;
#endregion

public class CYELocalizeOnEnable : MonoBehaviour {

    #region I2
    private Localize MyLocalize;
    private Text MyText;

    public bool DisableLocalize;
    public bool OnlyOnce = true;

    // Use this for initialization
    void Awake() {
        // Both lookups run on this game object; if either component is missing, ReLocalize writes
        // nothing.
        MyLocalize = GetComponent<Localize>();
        if (MyLocalize) {
            MyText = MyLocalize.GetComponent<Text>();
        }
    }

    private void ReLocalize() {

        if (DisableLocalize && MyLocalize) {
            MyLocalize.enabled = false;
        }

        if (MyLocalize && MyText) {
            string txt = ScriptLocalization.Get(MyLocalize.Term);
            if (CYEMainConfig.Get().GraphicsSettings.RichTextPresets) {
                txt = CYEMainConfig.Get().GraphicsSettings.RichTextPresets.ReplaceInText(txt);
            }
            MyText.text = txt;

            // After the first successful write the component removes itself, so later enables keep
            // the text. If Localize or Text is missing, the component stays and retries on every
            // enable.
            if(OnlyOnce) {
                Destroy(this);
            }
        }
    }

    /// <summary>
    /// Unity runs Awake before the first OnEnable, so the cached components are already set here.
    /// </summary>
    protected void OnEnable() {
        ReLocalize();
    }

    #endregion
}
