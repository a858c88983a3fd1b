/*
 * Identity and access data for a development, with a root variant that can carry group details.
 */
namespace BraviLor.Scripts.Models
{
    public class DevelopmentInfo
    {
        public string Name { get; set; }
        public DevelopmentType Type;
        public string RegistrationKey;
        public int Id;
        public bool LockStatus;
    }


    public class RootDevelopmentInfo : DevelopmentInfo
    {
        public DevelopmentGroupInfo DevelopmentGroupInfo;
    }
}
