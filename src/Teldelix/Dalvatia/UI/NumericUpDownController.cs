using UnityEngine;
using UnityEngine.UI;

namespace Teldelix.Dalvatia.UI
{
	/// <summary>
	/// A wheel picker over a list of values; the first and last values are padding and cannot be
	/// picked. It turns by its up and down buttons or by a scroll list's position (OnScroll).
	/// </summary>
	public class NumericUpDownController : MonoBehaviour
	{
		[SerializeField] private Text _valueText;
		[SerializeField] private Button _upButton;
		[SerializeField] private Button _downButton;

		private string[] _values = new string[0];
		private int _valueIndex;

		public int ValueIndex { get { return _valueIndex; } }
		public string Value { get { return _values[_valueIndex]; } }

		private void Awake()
		{
			_upButton.onClick.AddListener(OnUpClicked);
			_downButton.onClick.AddListener(OnDownClicked);
		}

		public void SetPossibleValues(string[] values, int defaultIndex)
		{
			_values = values;
			Select(defaultIndex);
		}

		/// <summary>
		/// The scroll list's vertical position: 1 shows the first value that can be picked, 0 the last.
		/// </summary>
		public void OnScroll(Vector2 scrollPos)
		{
			Select(1 + (int)Mathf.Round((1 - scrollPos.y) * (_values.Length - 3)));
		}

		private void OnUpClicked()
		{
			Select(_valueIndex - 1);
		}

		private void OnDownClicked()
		{
			Select(_valueIndex + 1);
		}

		private void Select(int index)
		{
			if (_values.Length < 3)
			{
				return;
			}
			_valueIndex = Mathf.Clamp(index, 1, _values.Length - 2);
			_valueText.text = _values[_valueIndex];
		}
	}
}
