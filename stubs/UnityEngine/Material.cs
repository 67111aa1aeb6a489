// Stand-in for the Unity engine (not the engine itself): keeps its contract so the game's scripts run without it. No rendering.
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class Shader : Object
	{
		static readonly Dictionary<string, Shader> byName = new Dictionary<string, Shader>();
		static readonly Dictionary<string, int> propertyIds = new Dictionary<string, int>();

		Shader()
		{
		}

		// The same name always gives the same shader.
		public static Shader Find(string name)
		{
			Shader s;
			// In this stub any name gives a shader, created on first use; Unity's Shader.Find
			// returns null when no shader of that name exists.
			if (!byName.TryGetValue(name, out s))
			{
				s = new Shader();
				s.name = name;
				byName[name] = s;
			}
			return s;
		}

		// One stable id per property name.
		public static int PropertyToID(string name)
		{
			int id;
			if (!propertyIds.TryGetValue(name, out id))
			{
				id = propertyIds.Count + 1;
				propertyIds[name] = id;
			}
			return id;
		}
	}

	// Keeps its shader and property values.
	public partial class Material : Object
	{
		// One set value; kept in a list so that a copy of the material copies the values too.
		internal struct Property
		{
			public int id;
			public float f;
			public Color color;
			public Vector4 vector;
			public Texture texture;
		}

		public Shader shader;
		List<Property> floats = new List<Property>();
		List<Property> colors = new List<Property>();
		List<Property> vectors = new List<Property>();
		List<Property> textures = new List<Property>();

		Material()
		{
		}

		public Material(Shader shader)
		{
			this.shader = shader;
		}

		// A copy with the same name, shader and values.
		public Material(Material source)
		{
			name = source.name;
			shader = source.shader;
			floats = new List<Property>(source.floats);
			colors = new List<Property>(source.colors);
			vectors = new List<Property>(source.vectors);
			textures = new List<Property>(source.textures);
		}

		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public Texture mainTexture
		{
			get { return GetTexture("_MainTex"); }
			set { SetTexture("_MainTex", value); }
		}

		public bool HasProperty(string name) { return HasProperty(Shader.PropertyToID(name)); }

		public bool HasProperty(int nameID)
		{
			// In this stub this is true only after a value of that id has been set on this
			// material, whatever the shader; in Unity the answer comes from the properties the
			// shader declares.
			return Find(floats, nameID) >= 0 || Find(colors, nameID) >= 0 || Find(vectors, nameID) >= 0 || Find(textures, nameID) >= 0;
		}

		public void SetFloat(string name, float value) { SetFloat(Shader.PropertyToID(name), value); }
		public void SetFloat(int nameID, float value) { Set(floats, new Property { id = nameID, f = value }); }
		public float GetFloat(string name) { return GetFloat(Shader.PropertyToID(name)); }

		public float GetFloat(int nameID)
		{
			int i = Find(floats, nameID);
			return i >= 0 ? floats[i].f : 0f;
		}

		public void SetInt(string name, int value) { SetFloat(name, value); }
		public int GetInt(string name) { return (int)GetFloat(name); }

		public void SetColor(string name, Color value) { SetColor(Shader.PropertyToID(name), value); }
		public void SetColor(int nameID, Color value) { Set(colors, new Property { id = nameID, color = value }); }
		public Color GetColor(string name) { return GetColor(Shader.PropertyToID(name)); }

		// Unset colours read as clear (all zero).
		public Color GetColor(int nameID)
		{
			int i = Find(colors, nameID);
			return i >= 0 ? colors[i].color : new Color(0f, 0f, 0f, 0f);
		}

		public void SetVector(string name, Vector4 value) { Set(vectors, new Property { id = Shader.PropertyToID(name), vector = value }); }

		public Vector4 GetVector(string name)
		{
			int i = Find(vectors, Shader.PropertyToID(name));
			return i >= 0 ? vectors[i].vector : Vector4.zero;
		}

		public void SetTexture(string name, Texture value) { SetTexture(Shader.PropertyToID(name), value); }
		public void SetTexture(int nameID, Texture value) { Set(textures, new Property { id = nameID, texture = value }); }
		public Texture GetTexture(string name) { return GetTexture(Shader.PropertyToID(name)); }

		public Texture GetTexture(int nameID)
		{
			int i = Find(textures, nameID);
			return i >= 0 ? textures[i].texture : null;
		}

		static int Find(List<Property> list, int id)
		{
			return list.FindIndex(p => p.id == id);
		}

		static void Set(List<Property> list, Property p)
		{
			int i = Find(list, p.id);
			if (i >= 0)
			{
				list[i] = p;
			}
			else
			{
				list.Add(p);
			}
		}
	}
}
