// Stand-in for Wenzil.Console's ConsoleUI component: the console window's open state, its output text and its version line.
using UnityEngine;
using UnityEngine.UI;

namespace Wenzil.Console
{
	public class ConsoleUI : MonoBehaviour
	{
		public string versionInfo;
		public Text outputText;
		public bool isConsoleOpen;

		public void ToggleConsole()
		{
			isConsoleOpen = !isConsoleOpen;
		}
	}
}
