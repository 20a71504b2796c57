/*
 * Declares twelve named values with no explicit numbers, so they count from zero in the order
 * written.
 */
using UnityEngine;

[System.Serializable]
public enum AppStore
{
    quabetix,
    MacAppStore,
    iOSAppStore,
    Google,
    Amazon,
    Samsung,
    TresDm,
    Oculus,
    Steam,
    Unlocked,
    Preview,
    Web
}
