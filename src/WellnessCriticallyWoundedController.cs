/*
 * Holds the hospital and wounded survivor for a critically wounded popup and sends the two server
 * actions behind it: starting treatment, normal or instant, and ejecting the survivor. Show must
 * be called before the view reads Hospital or WoundedSurvivor. Each request locks the UI; success
 * unlocks it and closes the popup layer, while errors unlock it through the standard handler.
 */
using AlvaTra;
using ServerData.Commerce;

public class WellnessCriticallyWoundedController
{
    WellnessCriticallyWoundedView _view;
    
    public WellnessCriticallyWoundedController(WellnessCriticallyWoundedView view)
    {
        _view = view;
    }

    public Hospital Hospital { get; private set; }
    public SurvivorBase WoundedSurvivor { get; private set; }

    public void Show(Hospital hospital, SurvivorBase woundedSurvivor)
    {
        Hospital = hospital;
        WoundedSurvivor = woundedSurvivor;

        _view.Show();
        _view.UpdateDisplay();
    }

    public void EjectSurvivor()
    {
        UIMgr.Instance.IsUILocked = true;
        WellnessMessages.Eject(Hospital.id, new NetMsg.CallbackDelegate(EjectSurvivorSuccess), ErrorPanel.DoStandardErrorUnlockUI);
    }

    void EjectSurvivorSuccess(NetMsg.Response response)
    {
        UIMgr.Instance.IsUILocked = false;
        UIMgr.Instance.CloseLayer(UIConfig.LayerNames.Popup);
    }

    public void Produce(bool immediate)
    {
        UIMgr.Instance.IsUILocked = true;
        Hospital.Produce( WoundedSurvivor, immediate, new NetMsg.CallbackDelegate(OnProduceSuccessful), ErrorPanel.DoStandardErrorUnlockUI );
    }

    public void OnProduceSuccessful(NetMsg.Response response)
    {
        UIMgr.Instance.IsUILocked = false;
        UIMgr.Instance.CloseLayer(UIConfig.LayerNames.Popup);
    }
}
