/*
 * Declares a tooltip as read-only header and body text.
 */
namespace UI.ToolTips
{
    public interface IToolTip
    {
        string Header { get; }
        string Body { get; }
    }
}
