// ReSharper disable once CheckNamespace
public enum OSNotificationPermission {
    /// <summary>
    /// NotDetermined is 0, so an unset value reads as not determined.
    /// </summary>
    NotDetermined,
    Denied,
    Authorized
}
