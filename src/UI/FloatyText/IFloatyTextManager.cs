using UnityEngine;

namespace UI.FloatyText
{
    /// <summary>
    /// Both overloads convert the world position to screen space. They differ only in the parent
    /// the text is attached to.
    /// </summary>
    public interface IFloatyTextManager
    {
        /// <summary>
        /// This function will spawn floaty text immediately as a child of the FloatyTextManager.
        /// The target position will be automatically converted from world space to screen space.
        /// </summary>
        /// <param name="floatyTextData"></param>
        void ShowUIText(FloatyTextData floatyTextData);

        /// <summary>
        /// This function will spawn floaty text immediately as a child of the specified parameter.
        /// The target position will be automatically converted from world space to screen space.
        /// </summary>
        /// <param name="floatyTextData"></param>
        /// <param name="parent"></param>
        void ShowUIText(FloatyTextData floatyTextData, Transform parent);
    }
}
