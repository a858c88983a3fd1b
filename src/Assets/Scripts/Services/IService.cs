using System.Threading.Tasks;
using BraviLor.Scripts.Models;

namespace BraviLor.Scripts.Services
{
    /// <summary>
    /// The shape shared by the per-development loaders. Each takes a DevelopmentInfo and keys its
    /// results on that info's Id.
    /// </summary>
    public interface IService<T>
    {
        Task<T> Get(DevelopmentInfo developmentInfo);
    }
}
