// Stands in for the device's SMS sender plug-in (SmsSender). This machine cannot send text
// messages: CanSendSMS answers false and SendSMS only logs.
using UnityEngine;

public class SmsSender
{
    private static SmsSender instance;

    public static SmsSender Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new SmsSender();
            }
            return instance;
        }
    }

    public bool CanSendSMS()
    {
        return false;
    }

    public void SendSMS(string message)
    {
        Debug.Log("SmsSender: no SMS can be sent here");
    }
}
