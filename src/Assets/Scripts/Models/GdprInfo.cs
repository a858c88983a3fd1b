/*
 * Serializable pair of texts: a warning and a consent message.
 */
namespace BraviLor.Scripts.Models
{
    [System.Serializable]
    public class GdprInfo
    {
        public string GdprWarningText;
        public string GdprConsentText;
    }
}
