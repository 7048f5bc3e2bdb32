using System;
using UnityEngine;
using UnityEngine.UI;

public class ViewEnableNotificationsWindow : WindowViewBase
{
    #region Inspector fields

    [SerializeField] private Button _okBtn;
    [SerializeField] private Button _closeBtn;

    [SerializeField] private AudioClip _closeClip;

    #endregion

    public override void Initialize()
    {
        StartHide(eWindowName.EnableNotifications);

        _okBtn.onClick.AddListener(Allow);
        _closeBtn.onClick.AddListener(Denied);
    }

    private void Denied()
    {
        Hide();
    }

    private void Allow()
    {
        AllowForNotifications();

        Hide();
    }

    private void AllowForNotifications()
    {
        #if UNITY_EDITOR
        #elif UNITY_ANDROID
        using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        using (AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
        {
            string packageName = currentActivity.Call<string>("getPackageName");

            using (AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri"))
            using (AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject>("fromParts", "package", packageName, null))
            using (AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent", "android.settings.APPLICATION_DETAILS_SETTINGS", uriObject))
            {
                intentObject.Call<AndroidJavaObject>("addCategory", "android.intent.category.DEFAULT");
                intentObject.Call<AndroidJavaObject>("setFlags", 0x10000000);

                currentActivity.Call("startActivity", intentObject);
            }
        }
        #endif
    }

    private void Hide()
    {
        AudioController.PlaySound(_closeClip, 0.05f);

        Hide(eWindowName.EnableNotifications);
    }
}
