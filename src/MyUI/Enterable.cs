using UnityEngine.Events;

namespace MyUI
{

    /// <summary>
    /// Interface for UI elements that beget a scene-wide mode change,
    /// rather than singe element mode change, that be represented in the element itself.
    /// 
    /// When a UI element has been entered, its parent menu drops all input to that element 
    /// until it is notified that it has exited. 
    /// </summary>
    public interface Enterable
    {
        /// <summary>
        /// Receives every joined player's input. The parent menu stays disabled until the exit
        /// callbacks fire.
        /// </summary>
        void Enter(MyInput.InputClass[] inputInstances_);

        void Exit();

        /// <summary>
        /// Callbacks receive this element; SettingsSetupClass unregisters from inside its own
        /// callback.
        /// </summary>
        void registerForExit(UnityAction<Enterable> a_);

        void unRegisterForExit(UnityAction<Enterable> a_);

    }
}
