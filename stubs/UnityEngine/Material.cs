// Stand-in for UnityEngine.Material: a shader with a main texture.
namespace UnityEngine
{
	public class Material : Object
	{
		public Shader shader { get; set; }
		public Texture mainTexture { get; set; }

		public Material(Shader shader)
		{
			this.shader = shader;
		}
	}
}
