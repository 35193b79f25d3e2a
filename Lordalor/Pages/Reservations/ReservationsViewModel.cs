/*
 * Drives a map-based reservation screen. It loads locations, resources and the user's
 * reservations, shows each location as a map pin, lets the user pick a location, a date and an
 * hour, and then books a resource or cancels an existing booking. Initialize must fill
 * LocationsList and ResourcesList first, because pin building and reservation view models look
 * items up in them. Picking a location, from the list or from a pin, sets SelectedLocation and its
 * categories. SelectedDateCommand then loads each resource's free hours into
 * LocationAvailableHours and a de-duplicated AvailableHours list. SelectedHour and
 * SelectedCategory then narrow FilteredResources, and views refresh through OnPropertyChanged,
 * with each setter also announcing the computed properties that depend on it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Lordalor.Data;
using Lordalor.Domain.Locations;
using Lordalor.Domain.Reservations;
using Lordalor.Domain.Resources;
using Lordalor.Infrastructure;
using JetBrains.Annotations;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;

namespace Lordalor.Pages.Reservations
{
    /// <summary>
    /// Holds all screen state in one object. Computed properties such as the visibility flags have
    /// no setter, so they refresh only when a setter or handler names them in OnPropertyChanged.
    /// </summary>
    public class ReservationsViewModel : MvxViewModel, INotifyPropertyChanged
    {
        /// <summary>
        /// Supplies the profile photo file name that Initialize uses to build ProfileImageUrl.
        /// </summary>
        private readonly tblUser _currentUser;
        private readonly ILocationsService _locationsService;
        private readonly IMvxNavigationService _navigation;
        private readonly IReservationsService _reservationsService;
        private readonly IResourcesService _resourceService;
        private readonly ITimeZoneService _timezoneService;

        /// <summary>
        /// Free hours for each resource at the selected location and date, filled by
        /// SelectedDateCommand. IsResourceAvailable and the reserve command both search it by
        /// resource id.
        /// </summary>
        private ObservableCollection<ResourceAvailableHours> _locationAvailableHours =
            new ObservableCollection<ResourceAvailableHours>();

        private List<Location> _locationsList = new List<Location>();
        private List<Resource> _resourcesList = new List<Resource>();
        private ObservableCollection<ReservationVm> _currentReservations = new ObservableCollection<ReservationVm>();
        /// <summary>
        /// _selectedLocation is the location view model read from a pin's Tag, with its resources.
        /// _selectedLocationList is the plain Location chosen in the list, which is matched to a
        /// pin by name.
        /// </summary>
        private LocationsResourcesVm _selectedLocation;
        private Location _selectedLocationList;
        private ObservableCollection<DateTimeOffset> _availableDates = new ObservableCollection<DateTimeOffset>();
        private DateTimeOffset? _selectedDate;
        private ICommand _selectedDateCommand;
        private ObservableCollection<AvailableHoursVm> _availableHours = new ObservableCollection<AvailableHoursVm>();
        private AvailableHoursVm _selectedHour;
        private bool _manageReservationsVisible;
        private ObservableCollection<string> _categories = new ObservableCollection<string>();
        private string _selectedCategory;
        private Resource _selectedResource;

        public ReservationsViewModel(IMvxNavigationService navigation, ILocationsService locationsService,
            tblUser currentUser, IResourcesService resourceService, IReservationsService reservationsService,
            ITimeZoneService timezoneService)
        {
            _navigation = navigation;
            _locationsService = locationsService;
            _currentUser = currentUser;
            _resourceService = resourceService;
            _reservationsService = reservationsService;
            _timezoneService = timezoneService;

            // Built once here and captures the injected reservations service. SelectedLocation
            // must already be set, because its Location.Id is read without a null check.
            SelectedDateCommand = new Command(async _ =>
            {
                if (SelectedDate != null)
                {
                    // get available hours for the selected day
                    var availableHours =
                        await reservationsService.GetAvailableHoursByLocationId(SelectedLocation.Location.Id,
                            SelectedDate.Value);
                    // The contents are swapped in place, so the LocationAvailableHours setter does
                    // not run here; clearing the previous date's hour refreshes FilteredResources.
                    LocationAvailableHours.Replace(availableHours);
                    // Clearing the hour before rebuilding the list also turns ButtonReserveEnabled
                    // false until the user picks an hour for the new date.
                    SelectedHour = null;
                    // Hours from all resources are merged and de-duplicated by start time. If two
                    // resources both have 09:00-10:00 and one also has 10:00-11:00, the list
                    // becomes 09:00, 10:00. When two ranges share a start but differ in end, the
                    // first one met is kept.
                    var allowedHours = LocationAvailableHours.SelectMany(g => g.AvailableHours).Select(g => new AvailableHoursVm(g))
                        .GroupBy(f => f.Min).Select(f => f.First()).OrderBy(f => f.Min).ToList();
                    AvailableHours.Replace(allowedHours);
                }
            });

            // A small placeholder span at (0, 0). GeneratePins moves it onto the first location
            // once data has loaded.
            Region = new MapSpan(new Position(0, 0), 0.01, 0.01);
        }

        public ObservableCollection<ResourceAvailableHours> LocationAvailableHours
        {
            get => _locationAvailableHours;
            set
            {
                // Collections are compared by reference, so assigning a new collection with the
                // same items still notifies. In-place changes to the items never reach this
                // setter.
                if (Equals(LocationAvailableHours, value))
                {
                    return;
                }

                _locationAvailableHours = value;
                OnPropertyChanged(nameof(FilteredResources));
                OnPropertyChanged(nameof(LocationAvailableHours));
            }
        }

        public List<Location> LocationsList
        {
            get => _locationsList;
            set
            {
                if (Equals(LocationsList, value))
                {
                    return;
                }

                _locationsList = value;
                OnPropertyChanged(nameof(LocationsList));
            }
        }

        public List<Resource> ResourcesList
        {
            get => _resourcesList;
            set
            {
                if (Equals(ResourcesList, value))
                {
                    return;
                }

                _resourcesList = value;
                OnPropertyChanged(nameof(ResourcesList));
            }
        }

        private string _profileImageUrl;

        public string ProfileImageUrl
        {
            get => _profileImageUrl;
            set
            {
                if (string.Equals(_profileImageUrl, value, StringComparison.Ordinal))
                {
                    return;
                }

                _profileImageUrl = value;
                OnPropertyChanged();
            }
        }

        public ObservableCollection<ReservationVm> CurrentReservations
        {
            get => _currentReservations;
            set
            {
                if (Equals(CurrentReservations, value))
                {
                    return;
                }

                _currentReservations = value;
                // Count-based properties are announced here only when the whole collection is
                // swapped. In-place adds and removes are covered by the CollectionChanged handler
                // set up in Initialize.
                OnPropertyChanged(nameof(AnyReservation));
                OnPropertyChanged(nameof(ManageReservationsButtonVisible));
                OnPropertyChanged(nameof(ManageReservationsText));
                OnPropertyChanged();
            }
        }

        public LocationsResourcesVm SelectedLocation
        {
            get => _selectedLocation;
            set
            {
                if (Equals(_selectedLocation, value))
                {
                    return;
                }

                // Setting or clearing the location switches the screen between the locations list
                // and the resources list and re-runs the resource filter.
                _selectedLocation = value;
                OnPropertyChanged(nameof(LocationsListVisible));
                OnPropertyChanged(nameof(ResourcesListVisible));
                OnPropertyChanged(nameof(ReserveLayoutVisible));
                OnPropertyChanged(nameof(FilteredResources));
                OnPropertyChanged();
            }
        }

        public Location SelectedLocationList
        {
            get => _selectedLocationList;
            set
            {
                if (Equals(_selectedLocationList, value))
                {
                    return;
                }

                _selectedLocationList = value;
                OnPropertyChanged();
            }
        }

        public ObservableCollection<DateTimeOffset> AvailableDates
        {
            get => _availableDates;
            set
            {
                if (Equals(AvailableDates, value))
                {
                    return;
                }

                _availableDates = value;
                OnPropertyChanged();
            }
        }

        public DateTimeOffset? SelectedDate
        {
            get => _selectedDate;
            set
            {
                if (Nullable.Equals(SelectedDate, value))
                {
                    return;
                }

                _selectedDate = value;
                // Booking needs both SelectedDate and SelectedHour to be non-null, so each of
                // their setters announces ButtonReserveEnabled.
                OnPropertyChanged(nameof(ButtonReserveEnabled));
                OnPropertyChanged();
            }
        }

        public ICommand SelectedDateCommand
        {
            get => _selectedDateCommand;
            set
            {
                if (Equals(_selectedDateCommand, value))
                {
                    return;
                }

                _selectedDateCommand = value;
                OnPropertyChanged();
            }
        }

        public ObservableCollection<AvailableHoursVm> AvailableHours
        {
            get => _availableHours;
            set
            {
                if (Equals(AvailableHours, value))
                {
                    return;
                }

                _availableHours = value;
                OnPropertyChanged();
            }
        }

        public AvailableHoursVm SelectedHour
        {
            get => _selectedHour;
            set
            {
                // AvailableHoursVm compares by start and end, so assigning a different wrapper
                // with the same times is ignored here and raises nothing.
                if (Equals(_selectedHour, value))
                {
                    return;
                }

                _selectedHour = value;
                OnPropertyChanged(nameof(ButtonReserveEnabled));
                OnPropertyChanged(nameof(FilteredResources));
                OnPropertyChanged();
            }
        }

        public bool AnyReservation => CurrentReservations.Any();
        public bool ManageReservationsButtonVisible => AnyReservation || ManageReservationsVisible;
        /// <summary>
        /// Example: with three reservations and the manage view hidden this reads "Manage (3)".
        /// Once the manage view is shown it reads "Reserve", naming the view the button returns to.
        /// </summary>
        public string ManageReservationsText => !ManageReservationsVisible ? "Manage (" + CurrentReservations.Count + ")" : "Reserve";

        public bool MapLayoutVisible => !ManageReservationsVisible;

        /// <summary>
        /// Toggled by ManageReservationsCommand and set after a booking. The setter announces every
        /// flag derived from it, because none of those flags store state of their own.
        /// </summary>
        public bool ManageReservationsVisible
        {
            get => _manageReservationsVisible;
            set
            {
                if (_manageReservationsVisible == value)
                {
                    return;
                }

                _manageReservationsVisible = value;
                OnPropertyChanged(nameof(ManageReservationsButtonVisible));
                OnPropertyChanged(nameof(ManageReservationsText));
                OnPropertyChanged(nameof(MapLayoutVisible));
                OnPropertyChanged(nameof(LocationsListVisible));
                OnPropertyChanged(nameof(ResourcesListVisible));
                OnPropertyChanged(nameof(ReserveLayoutVisible));
                OnPropertyChanged(nameof(ManageReservationsCommand));
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The locations list appears only on the map view with no location chosen. Trace: when the
        /// manage view is shown, MapLayoutVisible is false, so this is false and
        /// ResourcesListVisible becomes true.
        /// </summary>
        public bool LocationsListVisible => MapLayoutVisible && SelectedLocation == null;

        public bool ResourcesListVisible => !LocationsListVisible;

        public bool ButtonReserveEnabled => SelectedHour != null && SelectedDate != null;

        public bool ReserveLayoutVisible => !ResourcesListVisible && !LocationsListVisible;

        public ObservableCollection<string> Categories
        {
            get => _categories;
            set
            {
                if (Equals(Categories, value))
                {
                    return;
                }

                _categories = value;
                OnPropertyChanged();
            }
        }

        public string SelectedCategory
        {
            get => _selectedCategory;
            set
            {
                if (string.Equals(_selectedCategory, value, StringComparison.Ordinal))
                {
                    return;
                }

                _selectedCategory = value;
                OnPropertyChanged(nameof(FilteredResources));
                OnPropertyChanged();
            }
        }

        public Resource SelectedResource
        {
            get => _selectedResource;
            set
            {
                if (Equals(_selectedResource, value))
                {
                    return;
                }

                _selectedResource = value;
                OnPropertyChanged();
            }
        }

        private ObservableCollection<Pin> _pins = new ObservableCollection<Pin>();
        private MapSpan _region = new MapSpan(new Position(0, 0), 0, 0);

        public ObservableCollection<Pin> Pins
        {
            get => _pins;
            set
            {
                if (Equals(Pins, value))
                {
                    return;
                }

                _pins = value;
                OnPropertyChanged(nameof(BackButtonToLocationsCommand));
                OnPropertyChanged();
            }
        }

        public MapSpan Region
        {
            get => _region;
            set
            {
                if (_region == value)
                {
                    return;
                }

                _region = value;
                OnPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The three loads start before the try, so they run concurrently. They are awaited
        /// together inside the try, so any failure shows an alert and returns before any Result is
        /// read.
        /// </summary>
        public override async Task Initialize()
        {
            ProfileImageUrl = "https://www.sample-host.example/photos/" + _currentUser.profile_photo;
            var locations = _locationsService.GetAll();
            var resources = _resourceService.GetAll();
            var myReservations = _reservationsService.GetMyReservations();

            try
            {
                UserDialogs.Instance.ShowLoading();
                await Task.WhenAll(locations, resources, myReservations);
            }
            catch (Exception e)
            {
                await UserDialogs.Instance.AlertAsync(e.Message, "Error");
                return;
            }
            finally
            {
                // The loading indicator is hidden on both success and failure.
                UserDialogs.Instance.HideLoading();

            }

            // These two lists are assigned before pins and reservation view models are built,
            // because GeneratePins and ToVm look up locations and resources in them.
            LocationsList = locations.Result;
            ResourcesList = resources.Result;

            // Subscribed before the Replace below, so filling the collection and every later add
            // or remove raise a change with a null name. That tells bindings that every property
            // may have changed, including AnyReservation and ManageReservationsText.
            CurrentReservations.CollectionChanged += (sender, args) =>
            {
                OnPropertyChanged(null);
            };

            CurrentReservations.Replace(myReservations.Result.Select(ToVm));

            GeneratePins(LocationsList);
            // Nothing here sets SelectedResource, so unless it was assigned earlier the default id
            // is passed.
            AvailableDates.Replace(_reservationsService.GetAvailableDates(SelectedResource?.Id ?? default));
        }

        /// <summary>
        /// Each read of this property returns a new Command. The argument is cast to the list's
        /// SelectedItemChangedEventArgs, and a null result or a cleared selection does nothing.
        /// </summary>
        public ICommand SelectedLocationCommand
        {
            get
            {
                return new Command(async o =>
                {
                    if (((SelectedItemChangedEventArgs)o)?.SelectedItem != null)
                    {
                        // Pins are regenerated only when the collection is empty, because
                        // GeneratePins appends rather than replaces.
                        if (Pins == null || Pins.Count == 0)
                        {
                            GeneratePins(LocationsList);
                        }

                        // Pins are matched to SelectedLocationList by label, so the list binding
                        // must have set it before this runs. Every pin whose label matches is
                        // highlighted, and if names repeat, the last match becomes
                        // SelectedLocation.
                        foreach (var pin in Pins)
                        {
                            if (pin.Label != SelectedLocationList.Name)
                            {
                                pin.Icon = BitmapDescriptorFactory.DefaultMarker(Color.Default);
                            }
                            else
                            {
                                pin.Icon = BitmapDescriptorFactory.DefaultMarker(System.Drawing.Color.Goldenrod);
                                SelectedLocation = (LocationsResourcesVm)pin.Tag;
                            }
                        }

                        // Raised again even when the setter found no change, so bindings re-read
                        // the location.
                        OnPropertyChanged(nameof(SelectedLocation));
                        // Categories are title-cased in the current UI culture and de-duplicated,
                        // with null treated as "". For example, "meeting room" and "Meeting Room"
                        // give one "Meeting Room" entry. "All" is appended last by the collection
                        // initializer.
                        Categories = new ObservableCollection<string>(SelectedLocation.Resources.GroupBy(resource => CultureInfo.CurrentUICulture.TextInfo.ToTitleCase(resource.Category ?? "")).Select(x => x.Key).ToList()) { "All" };
                        // Resetting the category to null shows every free resource of the new
                        // location.
                        SelectedCategory = null;
                    }
                });
            }
        }
        /// <summary>
        /// Computed on every read and returned as a new collection. Views pick up new results when
        /// FilteredResources is announced, which the setters of SelectedLocation, SelectedHour,
        /// SelectedCategory and LocationAvailableHours do.
        /// </summary>
        public ObservableCollection<Resource> FilteredResources
        {
            get
            {
                if(SelectedLocation == null) 
                {
                    // With no location selected, the list is empty.
                    return new ObservableCollection<Resource>();
                }

                // Only resources free at the selected hour are listed. Categories match in any
                // case, as the list title-cases them. A category of null, "" or "All" disables
                // category filtering. Results are sorted by name.
                var resources = SelectedLocation.Resources.Where(g => IsResourceAvailable(g))
                    .Where(x => string.Equals(SelectedCategory, x.Category, StringComparison.CurrentCultureIgnoreCase) || SelectedCategory == null || SelectedCategory == "All" || SelectedCategory == "")
                    .OrderBy(g => g.Name);

                return new ObservableCollection<Resource>(resources);
            }
        }

        /// <summary>
        /// A resource counts as free only if an hour is selected and the resource's own entry in
        /// LocationAvailableHours has a range starting at the same instant as SelectedHour; end
        /// times are not compared. Example: a SelectedHour starting at 10:00 matches a resource
        /// whose ranges start at 09:00 and 10:00, but not one whose ranges start at 09:00 and
        /// 11:00.
        /// </summary>
        private bool IsResourceAvailable(Resource g)
        {
            if (SelectedHour == null)
            {
                return false;
            }

            var availableHours = LocationAvailableHours.FirstOrDefault(f => f.ResourceId == g.Id)?.AvailableHours;
            if (availableHours == null)
            {
                return false;
            }

            return availableHours.Any(f => f.Min == SelectedHour.GetRange().Min);
        }

        /// <summary>
        /// The argument is the Resource to book. The booked range is that resource's own range with
        /// the same start as SelectedHour, so its end time can differ from the one shown in the
        /// hour list.
        /// </summary>
        public ICommand SelectedResourceReserveCommand
        {
            get
            {
                return new Command(async o =>
                {
                    var resource = (Resource)o;

                    try
                    {
                        // If no hour is selected, or the resource has no entry or no range with a
                        // matching start, a null is dereferenced inside the try and the exception
                        // message appears in the error alert.
                        var range = LocationAvailableHours.FirstOrDefault(g => g.ResourceId == resource.Id)
                            .AvailableHours.FirstOrDefault(g => g.Min == SelectedHour.GetRange().Min);
                        var response = await UserDialogs.Instance.ConfirmAsync(
                            string.Format("{0} will be booked from {1:t} to {2:t}. Are you sure?", resource.Name, range.Min,
                                range.Max));
                        if (!response)
                        {
                            return;
                        }

                        UserDialogs.Instance.ShowLoading();
                        var reservation = await _reservationsService.Reserve(resource.Id, range);
                        // Adding to CurrentReservations fires the CollectionChanged handler from
                        // Initialize, which refreshes every binding, including the Manage count.
                        CurrentReservations.Add(ToVm(reservation));
                    }
                    catch (Exception e)
                    {
                        UserDialogs.Instance.HideLoading();
                        await UserDialogs.Instance.AlertAsync(e.Message, "Error");
                        return;
                    }
                    finally
                    {
                        UserDialogs.Instance.HideLoading();
                    }

                    // Reached only after a successful booking. Date and hour are cleared, which
                    // disables the reserve button, and the manage view opens showing the new
                    // reservation.
                    await UserDialogs.Instance.AlertAsync(resource.Name + " was booked successfully");
                    SelectedHour = null;
                    SelectedDate = null;
                    ManageReservationsVisible = true;
                });
            }
        }

        /// <summary>
        /// Forwards the map's pin-click argument to Map_PinClicked with a null sender.
        /// </summary>
        public ICommand PinClickedCommand
        {
            get
            {
                return new Command(o =>
                {
                    Map_PinClicked(null, (PinClickedEventArgs)o);
                });
            }
        }

        public ICommand CreateReservationCommand
        {
            get
            {
                return new Command(async o =>
                {
                });
            }
        }

        /// <summary>
        /// Closes this view model through the navigation service.
        /// </summary>
        public ICommand ProfileImageClickedCommand
        {
            get
            {
                return new Command(() =>
                {
                    _navigation.Close(this);
                });
            }
        }

        /// <summary>
        /// The argument is the ReservationVm to cancel. Declining the confirmation leaves
        /// everything unchanged.
        /// </summary>
        public ICommand DeleteReservationCommand
        {
            get
            {
                return new Command(async o =>
                {
                    var reservation = (ReservationVm)o;
                    var response = await UserDialogs.Instance.ConfirmAsync("Are you sure you want to cancel?");
                    if (!response)
                    {
                        return;
                    }

                    // The item is removed only after the cancel call completes. If the call
                    // throws, the reservation stays in the list and the error is shown.
                    try
                    {
                        await _reservationsService.Cancel(reservation.Id);
                    }
                    catch (Exception e)
                    {
                        await UserDialogs.Instance.AlertAsync(e.Message, "Error");
                        return;
                    }
                    // Removal fires the CollectionChanged handler, so the count and the button
                    // state update.
                    CurrentReservations.Remove(reservation);
                });
            }
        }

        /// <summary>
        /// Switches between the booking view and the manage view. The setter announces every
        /// dependent flag.
        /// </summary>
        public ICommand ManageReservationsCommand
        {
            get
            {
                return new Command(o =>
                {
                    ManageReservationsVisible = !ManageReservationsVisible;
                });
            }
        }

        /// <summary>
        /// Returns the screen to the locations list. Resource and list selection are cleared, every
        /// pin is reset to the default marker, and SelectedLocation is cleared last. Clearing
        /// SelectedLocation is what flips LocationsListVisible back to true while the manage view
        /// is hidden.
        /// </summary>
        public ICommand BackButtonToLocationsCommand
        {
            get
            {
                return new Command(o =>
                {
                    SelectedResource = null;
                    SelectedLocationList = null;
                    // Announced again because the setter stays silent when the selection was
                    // already null.
                    OnPropertyChanged(nameof(SelectedLocationList));
                    foreach (var pin in Pins)
                    {
                        pin.Icon = BitmapDescriptorFactory.DefaultMarker(Color.Default);
                    }

                    SelectedLocation = null;
                });
            }
        }
        /// <summary>
        /// Builds one LocationsResourcesVm per location, holding the resources whose LocationId
        /// matches, and adds a pin that carries it in Tag. The pin and list handlers read the view
        /// model back from Tag. Pins are appended to the existing collection, not replaced.
        /// </summary>
        private void GeneratePins(List<Location> locations)
        {
            foreach (var locationObj in locations.Select(location => new LocationsResourcesVm(location, ResourcesList)
                {
                    Location = location,
                    Resources = ResourcesList
                        .Where(resource => resource.LocationId == location.Id).ToList()
                }))
            {
                var newPin = new Pin
                {
                    Tag = locationObj,
                    Type = PinType.Place,
                    Label = locationObj.Location.Name,
                    Position = new Position(locationObj.Location.Latitude, locationObj.Location.Longitude)
                };
                Pins.Add(newPin);
            }

            // The map centres on the first location with a span of 0.03 degrees in each direction;
            // with no locations it stays where it is.
            if (!LocationsList.Any())
            {
                return;
            }
            var position = new Position(LocationsList.FirstOrDefault().Latitude, LocationsList.FirstOrDefault().Longitude);
            Region = new MapSpan(position, 0.03, 0.03);
        }

        private async void Map_PinClicked(object sender, PinClickedEventArgs e)
        {
            // Marking the event handled keeps the map from running its own default pin-click
            // behaviour on top of this one.
            e.Handled = true;
            // The clicked pin turns gold and every other pin returns to the default marker, so
            // only one pin stays highlighted.
            e.Pin.Icon = BitmapDescriptorFactory.DefaultMarker(System.Drawing.Color.Goldenrod);
            foreach (var pin in Pins)
            {
                if (pin != e.Pin)
                {
                    pin.Icon = BitmapDescriptorFactory.DefaultMarker(Color.Default);
                }
            }

            // The location view model is read back from the pin's Tag, which GeneratePins set.
            SelectedLocation = (LocationsResourcesVm)e.Pin.Tag;
            OnPropertyChanged(nameof(SelectedLocation));
            FilteredResources.Replace(SelectedLocation.Resources);
            // Unlike the list path, categories here keep their original case, and a null category
            // stays a null entry. "All" is then added at the end.
            Categories = new ObservableCollection<string>(SelectedLocation.Resources.GroupBy(resource => resource.Category).Select(x => x.Key).ToList());
            Categories.Add("All");
            SelectedCategory = null;
        }

        /// <summary>
        /// Looks up the reservation's resource and location by id in the loaded lists. If an id is
        /// not found, the matching argument is null, so ResourcesList and LocationsList must be
        /// filled first.
        /// </summary>
        private ReservationVm ToVm(Reservation reservation)
        {
            var resource = ResourcesList.FirstOrDefault(g => g.Id == reservation.ResourceId);
            var location = LocationsList.FirstOrDefault(g => g.Id == reservation.LocationId);
            return new ReservationVm(reservation, location, resource, _timezoneService);
        }

        /// <summary>
        /// The caller's member name is filled in when no name is given. Passing null explicitly, as
        /// the reservations handler does, signals that all properties changed.
        /// </summary>
        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Wraps one bookable time range for the hour picker, and ToString supplies the text shown
        /// for it.
        /// </summary>
        public class AvailableHoursVm
        {
            private readonly Lordalor.Infrastructure.Ranges.Range<DateTimeOffset> _availableHours;
            public AvailableHoursVm(Lordalor.Infrastructure.Ranges.Range<DateTimeOffset> availableHours) 
            {
                _availableHours = availableHours;
            }

            public DateTimeOffset Min => _availableHours.Min;
            public DateTimeOffset Max => _availableHours.Max;
            public Lordalor.Infrastructure.Ranges.Range<DateTimeOffset> GetRange() => _availableHours;


            /// <summary>
            /// Two wrappers are equal when their start and end match, whatever range object they
            /// hold. GetHashCode uses the same two values, so equal items hash alike.
            /// </summary>
            protected bool Equals(AvailableHoursVm other)
            {
                return Min.Equals(other.Min) && Max.Equals(other.Max);
            }

            public override bool Equals(object obj)
            {
                if (obj is null) return false;
                if (ReferenceEquals(this, obj)) return true;
                if (obj.GetType() != GetType()) return false;
                return Equals((AvailableHoursVm) obj);
            }

            /// <summary>
            /// Uses the short time pattern of the current culture. For example, a start of 14:30
            /// prints as "2:30 PM" under en-US.
            /// </summary>
            public override string ToString() => $"{Min:t}";

            public override int GetHashCode()
            {
                unchecked
                {
                    // unchecked lets the multiply by 397 wrap on overflow instead of throwing in a
                    // checked build.
                    return (Min.GetHashCode() * 397) ^ Max.GetHashCode();
                }
            }
        }
    }
}
