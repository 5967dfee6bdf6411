/*
 * Keeps push-prompt and local-notification state in PersistantStore under fixed keys, and each
 * setter syncs straight away. The queued flag is saved as an int holding a message's string hash,
 * so one key records both whether a notification is queued and which message it was.
 */
using UnityEngine;
using System;

public class PushUserData
{
    private static string PUSH_USER_DATA_KEY = "_PUSH_USER_DATA_KEY";
    private static string HAS_SEEN_REGISTER_PUSH_PROMPT = "OMIT_ICLOUD_HAS_SEEN_REGISTER_PUSH_PROMPT" + PUSH_USER_DATA_KEY;
    private static string IS_LOCAL_NOTIFICATION_QUEUED = "OMIT_ICLOUD_IS_LOCAL_NOTIFICATION_QUEUED" + PUSH_USER_DATA_KEY;
    private static string QUEUED_LOCAL_NOTIFICATION_TIME = "OMIT_ICLOUD_QUEUED_LOCAL_NOTIFICATION_TIME" + PUSH_USER_DATA_KEY;




    public static Boolean HasSeenRegisterPushPrompt()
    {
        return PersistantStore.GetBool(HAS_SEEN_REGISTER_PUSH_PROMPT, false);
    }

    public static void MarkSeenRegisterPushPrompt()
    {
        PersistantStore.SaveBool(HAS_SEEN_REGISTER_PUSH_PROMPT, true);
        PersistantStore.Sync();
    }


    public static Boolean IsLocalNotificationQueued()
    {
        return PersistantStore.GetInt(IS_LOCAL_NOTIFICATION_QUEUED, 0) != 0;
    }


    /// <summary>
    /// Compares the hash of the given message with the stored value, so a match means the message
    /// last passed to SetLocalNotificationQueued had the same hash.
    /// </summary>
    public static Boolean UserHasPreviouslyRespondedTo(string theMessage)
    {
        return PersistantStore.GetInt(IS_LOCAL_NOTIFICATION_QUEUED, 0) == theMessage.GetHashCode();
    }

    public static void SetLocalNotificationQueued(string theMessage)
    {
        // A null or empty message stores 0, which IsLocalNotificationQueued reads as not queued,
        // as it does for any message whose hash is 0.
        int hashcode = string.IsNullOrEmpty(theMessage) ? 0 : theMessage.GetHashCode();
        PersistantStore.SaveInt(IS_LOCAL_NOTIFICATION_QUEUED, hashcode);

        PersistantStore.Sync();
    }

    public static long GetQueuedLocalNotificationTime()
    {
        // Returns -1 when no time has been saved.
        return PersistantStore.GetLong(QUEUED_LOCAL_NOTIFICATION_TIME, -1);
    }

    public static void SetQueuedLocalNotificationTime(long timeSinceEpoch)
    {
        PersistantStore.SaveLong(QUEUED_LOCAL_NOTIFICATION_TIME, timeSinceEpoch);
        PersistantStore.Sync();
    }
}
