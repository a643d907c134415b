/*
 * Shows an on-screen AI debug console. A button shows and hides the console object, and Print
 * appends lines to a text field.
 */
using Teldelix.Combustion.UI;
using UnityEngine.UI;
using UnityEngine;

namespace Teldelix.Dalvatia.UI
{
	public class AiDebugView : View
	{
		[SerializeField] private GameObject _debugConsole;
		[SerializeField] private Text _console;
		[SerializeField] private Button _visibilityToggleButton;



		protected override void OnViewAwake()
		{
			base.OnViewAwake();

			_visibilityToggleButton.onClick.AddListener(ToggleVisibility);
		}

		protected override void OnViewDestroy()
		{
			base.OnViewDestroy ();

			_visibilityToggleButton.onClick.RemoveListener(ToggleVisibility);
		}

		private void ToggleVisibility()
		{
			_debugConsole.SetActive(!_debugConsole.activeSelf);
		}

		public void Print(string text)
		{
			// Each call adds one line and keeps the earlier text, so the log grows for the life of
			// the view.
			_console.text += text + "\n";
		}

		protected override void OnEnableInput(bool enable)
		{
		}
	}
}
