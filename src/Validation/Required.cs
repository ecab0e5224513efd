using UnityEngine;

namespace Validation
{
	/// <summary>
	/// Marks a serialized field that must be assigned in the editor, with the message to report
	/// when it is not. The attribute only carries the settings; nothing checks them at run time.
	/// Named without the Attribute suffix because callers also name the type itself
	/// (Required.NO_VALUE, Required.RequiredType).
	/// </summary>
	public class Required : PropertyAttribute
	{
		/// <summary>
		/// Passed as the level when the field has no severity of its own.
		/// </summary>
		public const int NO_VALUE = 0;

		public enum RequiredType
		{
			Error
		}

		public enum E_MessageBoxType
		{
			EditorWarning
		}

		public int level;
		public string ErrorMessage { get; set; }
		public bool exclusive;
		public bool editModeOnly;
		public ValidationCheck check;

		public Required()
		{
		}

		public Required(string errorMessage)
		{
			ErrorMessage = errorMessage;
		}

		public Required(string errorMessage, bool exclusive)
		{
			ErrorMessage = errorMessage;
			this.exclusive = exclusive;
		}

		public Required(int level, string errorMessage, bool exclusive = false, bool editModeOnly = false)
		{
			this.level = level;
			ErrorMessage = errorMessage;
			this.exclusive = exclusive;
			this.editModeOnly = editModeOnly;
		}

		public Required(Level level, string errorMessage, bool exclusive, bool editModeOnly)
			: this((int)level, errorMessage, exclusive, editModeOnly)
		{
		}

		public Required(MessageType messageType, string errorMessage, bool exclusive, bool editModeOnly)
			: this((int)messageType, errorMessage, exclusive, editModeOnly)
		{
		}

		public Required(ValidationCheck check, string errorMessage)
		{
			this.check = check;
			ErrorMessage = errorMessage;
		}

		public Required(RequiredType type, string errorMessage)
			: this((int)type, errorMessage)
		{
		}

		public Required(E_MessageBoxType type, string errorMessage, bool editModeOnly = false)
			: this((int)type, errorMessage, false, editModeOnly)
		{
		}
	}
}
