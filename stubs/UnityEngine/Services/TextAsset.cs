// Stand-in for UnityEngine.TextAsset (Unity engine): a text or binary file's contents.
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		[SerializeField] string _text;
		byte[] _bytes;

		public TextAsset() { }
		public TextAsset(string text) => _text = text;
		internal TextAsset(byte[] bytes) => _bytes = bytes;

		public string text => _text ?? (_bytes == null ? "" : Encoding.UTF8.GetString(_bytes));
		public byte[] bytes => _bytes ?? Encoding.UTF8.GetBytes(_text ?? "");
	}
}
