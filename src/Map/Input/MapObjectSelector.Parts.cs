using Map.Tiles.Objects;

namespace Map.Input
{
    public partial class MapObjectSelector
    {
        /// <summary>
        /// Works like SelectedTile: assigning the object that is already selected turns it off, and
        /// a different object first deselects the old one. The field changes before any handler
        /// runs, so a handler that clears the selection again finds it already changed.
        /// </summary>
        public IMapSelectableObject SelectedObject
        {
            get { return _SelectedObject; }
            private set
            {
                var oldSelectedObject = _SelectedObject;
                if (oldSelectedObject != value)
                {
                    _SelectedObject = value;
                    DeselectObject(oldSelectedObject);
                    if (_SelectedObject != null)
                    {
                        _SelectedObject.Select();
                        if (ObjectSelected != null)
                        {
                            ObjectSelected(_SelectedObject);
                        }
                    }
                }
                else
                {
                    _SelectedObject = null;
                    DeselectObject(oldSelectedObject);
                }
            }
        }

        private IMapSelectableObject _SelectedObject = null;

        private void DeselectObject(IMapSelectableObject deselectedObject)
        {
            if (deselectedObject != null)
            {
                deselectedObject.Deselect();
                if (ObjectDeselected != null)
                {
                    ObjectDeselected(deselectedObject);
                }
            }
        }

        /// <summary>
        /// As with a tile, a touch while anything is selected only clears the selection; the touched
        /// object becomes selected on the following touch.
        /// </summary>
        public void Select(IMapSelectableObject selectedObject)
        {
            if (HasSelectedObject || HasSelectedTile)
            {
                ClearSelection();
            }
            else
            {
                SelectedObject = selectedObject;
            }
        }
    }
}
