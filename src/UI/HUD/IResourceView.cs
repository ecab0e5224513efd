/*
 * Declares a HUD view that shows a resource type and value, which may be marked locked.
 */
namespace UI.HUD
{
    public interface IResourceView
    {
        void SetResource(ResourceDescription.Type resource, int value, bool isLocked = false);
        void UpdateValue(int newValue, bool isLocked = false);
    }
}
