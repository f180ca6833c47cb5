/*
 * Contract for UI elements that track and toggle their own selected state.
 */
namespace MyUI
{
    public interface Selectable
    {
        bool isSelected { get; }

        void Select();

        void DeSelect();

        void SetSelected(bool selected_);
    }
}
