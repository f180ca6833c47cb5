// Stand-in for Unity's engine (core): the UnityEngine.EventSystems handler interfaces and event data
// that UISoundPlayer implements. Nothing sends these events here.
namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler
    {
    }

    public interface IMoveHandler : IEventSystemHandler
    {
        void OnMove(AxisEventData eventData);
    }

    public interface ISubmitHandler : IEventSystemHandler
    {
        void OnSubmit(BaseEventData eventData);
    }

    public interface ICancelHandler : IEventSystemHandler
    {
        void OnCancel(BaseEventData eventData);
    }

    public class BaseEventData
    {
    }

    public class AxisEventData : BaseEventData
    {
    }
}
