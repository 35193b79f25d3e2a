/*
 * Contract for fetching all club locations asynchronously as one list.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Lordalor.Domain.Locations
{
    public interface ILocationsService
    {
        Task<List<Location>> GetAll();
    }
}
