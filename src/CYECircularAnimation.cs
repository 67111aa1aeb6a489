/*
 * Moves its GameObject along an elliptical orbit around CenterPosition with an added vertical bob,
 * after a start delay. Awake clamps the shape and keeps the inspector radius as the target, so the
 * orbit grows out from the centre. Update eases the radius, the opacity and the position toward
 * their targets each frame.
 */
using UnityEngine;

/// <summary>
/// Контроллер кругового движения
/// </summary>
public class CYECircularAnimation: MonoBehaviour 
{
    
    /// <summary>
    /// Counted down at six times real time, so a value of 1 delays the start by about one sixth of
    /// a second.
    /// </summary>
    public float TimeToBorn;
    [HideInInspector]
    public float TimeOfLife;
    private SpriteRenderer MySpriteRenderer;
    private bool HaveMySpriteRenderer;
    private float AnimTimer;
    private float Opacity = 1.0f;

    public Vector3 CenterPosition = Vector3.zero;
    
    public float Speed = 0.1f;
    public float BeginPhase = 0;

	private float DefaultRadius = 0.4f;
    public float Radius = 0.4f;

    public Vector2 ShapeRatio = Vector2.one;

    public float BouncingSpeed = 1.0f;
    public float BouncingSpread = 0.1f;
    private float BouncingTimer = 0.0f;
    public float BouncingBeginPhase = 0;
	
	private void Awake()
    {
        // Keeps both axis scales at least 0.001, so neither axis collapses to zero.
        ShapeRatio.x = Mathf.Max(ShapeRatio.x, 0.001f);
        ShapeRatio.y = Mathf.Max(ShapeRatio.y, 0.001f);

        BouncingBeginPhase = Random.value;

        this.MySpriteRenderer = this.GetComponent<SpriteRenderer>();
        if (this.MySpriteRenderer) this.HaveMySpriteRenderer = true;
        
		// The inspector Radius becomes the target, and the live Radius starts at zero.
		DefaultRadius = Radius;
		Radius = 0;
    }

    private void Update()
    {
        this.TimeToBorn -= Time.deltaTime * 6f;

        if (this.TimeToBorn > 0) return;

        this.TimeOfLife += Time.deltaTime;

		float radius = DefaultRadius;

        // While a ELVONEXEmoKid component is attached the object fades out and the orbit widens by up
        // to 1; otherwise it fades in and the orbit grows with opacity.
        if(this.GetComponent<ELVONEXEmoKid>() != null)
        {
            Opacity = Mathf.Clamp01(Opacity - Time.deltaTime);
			radius = DefaultRadius + (1f - Opacity);
        }else
        {
            Opacity = Mathf.Clamp01(Opacity + Time.deltaTime);
			radius = DefaultRadius * Opacity;
        }

		// Closes a fraction of about deltaTime × 4 of the gap each frame, so radius changes show
		// as smooth growth or shrinking.
		Radius = Mathf.Lerp (Radius, radius, Time.deltaTime * 4f);

        if (this.HaveMySpriteRenderer) 
        {
            Color color = this.MySpriteRenderer.color;
            color.a = Opacity;
            this.MySpriteRenderer.color = color;
        }	

        this.BouncingTimer += Time.deltaTime * this.BouncingSpeed;
        // Wraps the bob timer back into the range 0 to 1.
        if (this.BouncingTimer >= 1f) this.BouncingTimer--;

        Vector3 pos = Vector3.zero;
        // With Speed 0.1 one full orbit takes 10 seconds, and BeginPhase shifts the start by a
        // fraction of a turn. The angle follows global Time.time, not TimeOfLife.
        pos.x = Mathf.Sin((Time.time * Speed + BeginPhase) * Mathf.PI * 2) * Radius * ShapeRatio.x;
        pos.y = Mathf.Cos((Time.time * Speed + BeginPhase) * Mathf.PI * 2) * Radius * ShapeRatio.y + Mathf.Cos((this.BouncingTimer + BouncingBeginPhase) * Mathf.PI * 2) * this.BouncingSpread;

        // The position is eased toward the computed point rather than set, so moves of
        // CenterPosition also appear as smooth motion.
        this.transform.position = Vector3.Lerp(this.transform.position, CenterPosition + pos, Time.deltaTime * 4);

    }
	
}
