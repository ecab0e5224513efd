/// <summary>
/// The editor's help-box message type (UnityEditor.MessageType), which the player build does not
/// have; Validation.Required takes it as a severity.
/// </summary>
public enum MessageType
{
	Error
}
