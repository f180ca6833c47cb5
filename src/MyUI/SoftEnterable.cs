namespace MyUI
{
    /// <summary>
    /// UI that inherits from this interface will temporarily take away all control from its parent until
    /// one of three things happens: Accept, Cancel, but it notifies its parent when it become selected again.
    /// 
    /// This should only be used with WITHOUT the Selectable interface.
    /// </summary>
    public interface SoftEnterable
    {
        /// <summary>
        /// Takes every player's input like Enterable.Enter, but offers no exit registration.
        /// </summary>
        void SoftEnter(MyInput.InputClass[] inputInstances_);
        void SoftExit();
    } 
}
