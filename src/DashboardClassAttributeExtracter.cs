/*
 * Collects the types in the executing assembly marked with DashboardControlAttribute, including
 * inherited use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace CanSnifferWPF {
	public static class DashboardClassAttributeExtracter {
		private static readonly IEnumerable<Type> controls;

		public static IEnumerable<Type> Controls {
			get { return controls; }
		}

		static DashboardClassAttributeExtracter() {
			// GetTypes runs once, here, but the Where filter is lazy and runs again on every
			// enumeration of Controls.
			controls = Assembly.GetExecutingAssembly().GetTypes().Where( x => x.GetCustomAttributes( typeof( DashboardControlAttribute ), true ).Length > 0 );
		}
	}
}
