/*
 * Pairs one location with its resources for the reservations pages; the empty constructor leaves
 * Resources as an empty list, not null.
 */
using System.Collections.Generic;
using Lordalor.Domain.Locations;
using Lordalor.Domain.Resources;

namespace Lordalor.Pages.Reservations
{
    public class LocationsResourcesVm
    {
        public LocationsResourcesVm()
        {
        }

        /// <summary>
        /// Stores the given list as is, so passing null replaces the default empty list.
        /// </summary>
        public LocationsResourcesVm(Location location, List<Resource> resources)
        {
            this.Location = location;
            this.Resources = resources;
        }

        public Location Location { get; set; }
        public List<Resource> Resources { get; set; } = new List<Resource>();
    }
}
