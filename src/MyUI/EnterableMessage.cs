using UnityEngine;
using UnityEngine.Events;

namespace MyUI
{
    /// <summary>
    /// Event that broadcasts an Enterable instance
    /// </summary>
    public class EnterableMessage : UnityEvent<Enterable>
    {
    }
}
