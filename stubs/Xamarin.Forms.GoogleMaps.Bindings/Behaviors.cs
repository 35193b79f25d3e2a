// Stand-in for Xamarin.Forms.GoogleMaps.Bindings (not served here): behaviours that join a map's
// pins, region and pin clicks to the map's BindingContext.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace Xamarin.Forms.GoogleMaps.Bindings
{
	public abstract class MapBehavior : Behavior<Map>
	{
		protected Map Map { get; private set; }

		protected override void OnAttachedTo(Map map)
		{
			base.OnAttachedTo(map);
			Map = map;
			BindingContext = map.BindingContext;
			map.BindingContextChanged += OnMapBindingContextChanged;
		}

		protected override void OnDetachingFrom(Map map)
		{
			map.BindingContextChanged -= OnMapBindingContextChanged;
			Map = null;
			base.OnDetachingFrom(map);
		}

		void OnMapBindingContextChanged(object sender, EventArgs e) => BindingContext = Map.BindingContext;
	}

	/// <summary>Keeps the map's pins equal to the bound collection, also as it changes.</summary>
	public class BindingPinsBehavior : MapBehavior
	{
		public static readonly BindableProperty ValueProperty = BindableProperty.Create(nameof(Value), typeof(IEnumerable<Pin>),
			typeof(BindingPinsBehavior), propertyChanged: (b, o, n) => ((BindingPinsBehavior)b).OnValueChanged(o, n));

		public IEnumerable<Pin> Value
		{
			get => (IEnumerable<Pin>)GetValue(ValueProperty);
			set => SetValue(ValueProperty, value);
		}

		protected override void OnAttachedTo(Map map)
		{
			base.OnAttachedTo(map);
			Copy();
		}

		void OnValueChanged(object oldValue, object newValue)
		{
			if (oldValue is INotifyCollectionChanged oldCollection)
				oldCollection.CollectionChanged -= OnCollectionChanged;
			if (newValue is INotifyCollectionChanged newCollection)
				newCollection.CollectionChanged += OnCollectionChanged;
			Copy();
		}

		void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => Copy();

		void Copy()
		{
			if (Map == null)
				return;
			Map.Pins.Clear();
			foreach (var pin in Value ?? Enumerable.Empty<Pin>())
				Map.Pins.Add(pin);
		}
	}

	public class UpdateRegionBehavior : MapBehavior
	{
		public static readonly BindableProperty RegionProperty = BindableProperty.Create(nameof(Region), typeof(MapSpan),
			typeof(UpdateRegionBehavior), propertyChanged: (b, o, n) => ((UpdateRegionBehavior)b).Move());

		public static readonly BindableProperty AnimatedProperty = BindableProperty.Create(nameof(Animated), typeof(bool),
			typeof(UpdateRegionBehavior), false);

		public MapSpan Region
		{
			get => (MapSpan)GetValue(RegionProperty);
			set => SetValue(RegionProperty, value);
		}

		public bool Animated
		{
			get => (bool)GetValue(AnimatedProperty);
			set => SetValue(AnimatedProperty, value);
		}

		protected override void OnAttachedTo(Map map)
		{
			base.OnAttachedTo(map);
			Move();
		}

		void Move()
		{
			if (Map != null && Region != null)
				Map.MoveToRegion(Region, Animated);
		}
	}

	public class PinClickedToCommandBehavior : MapBehavior
	{
		public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand),
			typeof(PinClickedToCommandBehavior));

		public ICommand Command
		{
			get => (ICommand)GetValue(CommandProperty);
			set => SetValue(CommandProperty, value);
		}

		protected override void OnAttachedTo(Map map)
		{
			base.OnAttachedTo(map);
			map.PinClicked += OnPinClicked;
		}

		protected override void OnDetachingFrom(Map map)
		{
			map.PinClicked -= OnPinClicked;
			base.OnDetachingFrom(map);
		}

		void OnPinClicked(object sender, PinClickedEventArgs e)
		{
			if (Command?.CanExecute(e) == true)
				Command.Execute(e);
		}
	}
}
