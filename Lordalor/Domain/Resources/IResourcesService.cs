/*
 * Contract for fetching all resources asynchronously as one list.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Lordalor.Domain.Resources
{
    public interface IResourcesService
    {
        Task<List<Resource>> GetAll();
    }
}
