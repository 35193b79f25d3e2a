// Stand-in for Xamarin.Forms.GoogleMaps (not served here): the map's pins, region and pin clicks.
// Drawing the map is the renderer's work and is not rebuilt.
using System;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace Xamarin.Forms.GoogleMaps
{
	public struct Position
	{
		public Position(double latitude, double longitude)
		{
			Latitude = latitude;
			Longitude = longitude;
		}

		public double Latitude { get; }
		public double Longitude { get; }
	}

	public class MapSpan
	{
		public MapSpan(Position center, double latitudeDegrees, double longitudeDegrees)
		{
			Center = center;
			LatitudeDegrees = latitudeDegrees;
			LongitudeDegrees = longitudeDegrees;
		}

		public Position Center { get; }
		public double LatitudeDegrees { get; }
		public double LongitudeDegrees { get; }
	}

	public enum PinType
	{
		Generic,
		Place,
		SavedPin,
		SearchResult
	}

	public class BitmapDescriptor
	{
		internal BitmapDescriptor(Color color)
		{
			Color = color;
		}

		public Color Color { get; }
	}

	public static class BitmapDescriptorFactory
	{
		public static BitmapDescriptor DefaultMarker(Color color) => new BitmapDescriptor(color);
	}

	public class Pin
	{
		public string Label { get; set; }
		public Position Position { get; set; }
		public PinType Type { get; set; }
		public object Tag { get; set; }
		public BitmapDescriptor Icon { get; set; }
	}

	public class PinClickedEventArgs : EventArgs
	{
		public PinClickedEventArgs(Pin pin)
		{
			Pin = pin;
		}

		public Pin Pin { get; }
		public bool Handled { get; set; }
	}

	public class Map : View
	{
		public ObservableCollection<Pin> Pins { get; } = new ObservableCollection<Pin>();

		public MapSpan Region { get; private set; }

		public event EventHandler<PinClickedEventArgs> PinClicked;

		/// <summary>
		/// Only stores the region and ignores animate, unlike Xamarin.Forms.GoogleMaps, which also
		/// moves the map's camera.
		/// </summary>
		public void MoveToRegion(MapSpan region, bool animate = true) => Region = region;

		/// <summary>A touch on a pin; returns whether a handler handled it.</summary>
		public bool SendPinClicked(Pin pin)
		{
			var args = new PinClickedEventArgs(pin);
			PinClicked?.Invoke(this, args);
			return args.Handled;
		}
	}
}
