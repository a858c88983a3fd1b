/*
 * Editor-created asset naming a remote address and the launcher and game executables.
 */
using UnityEngine;

namespace BraviLor.Scripts.ScriptableObjects
{
    [CreateAssetMenu]
    public class PatcherSettings : ScriptableObject
    {
        public string RemoteUrl;
        public string LauncherExecutableName;
        public string GameExecutableName;
    }
}
