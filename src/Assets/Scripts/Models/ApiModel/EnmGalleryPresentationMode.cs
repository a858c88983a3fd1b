namespace BraviLor.Scripts.Models.ApiModel
{
    public enum EnmGalleryPresentationMode
    {
    }
}
