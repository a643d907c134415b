// Stand-in for UnityEngine.ParticleSystem and UnityEngine.TextMesh (Unity engine): their settings; no
// particles or text are drawn headless.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public float duration = 5f;
		public bool enableEmission = true;

		public void Play()
		{
		}
	}

	public class TextMesh : Component
	{
		public string text = "";
	}
}
