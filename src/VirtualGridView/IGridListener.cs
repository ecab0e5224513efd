/*
 * Declares a listener that is given the visible grid bounds as an IntVector4.
 */
namespace VirtualGridView
{
	public interface IGridListener
	{
		void SetView(IntVector4 visibleBounds);	
	}
}
