/*
 * Wraps the SDK's customer support screen and an unread-message check behind a static Instance.
 * Awake sets the instance and prepares support once. The message check answers false at once until
 * that preparation has happened.
 */
using DravaRio;
using UnityEngine;

public class TTCustomerSupportManager : MonoBehaviour {
    public static TTCustomerSupportManager Instance; 

    private bool _isInitialized = false;
    
    private void Awake()
    {
        Instance = this;
        Initialize();
    }

    public void Initialize()
    {
        // The flag makes repeated calls prepare the SDK only once.
        if (!_isInitialized)
        {
            DravaRioSDK.Instance.PrepareCustomerSupport();
            _isInitialized = true;
        }
    }

    public void ShowFaqs()
    {
        Logger.Info("TTCustomerSupportManager -> Show Faqs", "cyan");
        DravaRioSDK.Instance.ShowCustomerSupport();
        // Opening the screen also marks the manager as prepared.
        _isInitialized = true;
    }

    public void StartConversation(string preFill = "")
    {
        Logger.Info("TTCustomerSupportManager -> Start Conversation", "cyan");
        DravaRioSDK.Instance.ShowCustomerSupport();
    }

    public void CheckForNewConversationMessages(System.Action<bool> onCheckComplete)
    {
        if (_isInitialized)
        {
            // One answer per request: the handler takes it and removes itself.
            System.Action<int> onCount = null;
            onCount = notificationCount =>
                                                             {
                                                                 DravaRioSDK.OnCsNotificationCountReceived -= onCount;
                                                                 Logger.Debug("Notification async count : " + notificationCount);

                                                                 if (onCheckComplete != null)
                                                                 {
                                                                     // Any nonzero count, including a negative one,
                                                                     // reports new messages.
                                                                     if (notificationCount != 0)
                                                                     {
                                                                         onCheckComplete.Invoke(true);
                                                                     }
                                                                     else
                                                                     {
                                                                         onCheckComplete.Invoke(false);
                                                                     }
                                                                 }
                                                             };
            // Subscribes before sending the request, so an answer that arrives at once is still
            // caught.
            DravaRioSDK.OnCsNotificationCountReceived += onCount;
            DravaRioSDK.Instance.RequestCustomerSupportNotificationCount();
        }
        else if (onCheckComplete != null)
        {
            // When support is not prepared, no request is made and the caller gets false straight
            // away.
            onCheckComplete.Invoke(false);
        }
    }
}
