/*
 * Creates one instance of each given type whose DashboardControlAttribute has IsUsed set and keeps
 * those that are FrameworkElements in a bindable collection; each CreateControls call replaces the
 * previous set.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;

namespace CanSnifferWPF {
	public class DashboardControlsCreator {
		public ObservableCollection<FrameworkElement> Controls { get; private set; }

		public DashboardControlsCreator() {
			Controls = new ObservableCollection<FrameworkElement>();
		}

		public void CreateControls( IEnumerable<Type> types ) {
			Controls.Clear();
			foreach( var type in types ) {
				var attrs = type.GetCustomAttributes( typeof( DashboardControlAttribute ), true );
				if( attrs.Length > 0 ) {
					var attr = attrs[ 0 ] as DashboardControlAttribute;
					if( attr.IsUsed ) {
						// This needs a parameterless constructor or CreateInstance throws;
						// instances that are not FrameworkElement are dropped.
						var control = Activator.CreateInstance( type ) as FrameworkElement;
						if( control != null )
							Controls.Add( control );
					}
				}
			}
		}
	}
}
