/*
 * Client details and a GDPR-seen flag; the constructor starts the strings empty rather than null
 * and sets the flag to false.
 */
namespace BraviLor.Scripts.Models
{
    public class User
    {
        public string ClientEmail;
        public string ClientName;
        public string ClientSurname;
        public bool IsGdprSeen;

        public User()
        {
            ClientEmail = "";
            ClientName = "";
            ClientSurname = "";
            IsGdprSeen = false;
        }
    }
}
