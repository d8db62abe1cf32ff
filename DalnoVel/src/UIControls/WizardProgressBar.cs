/*
 * A WPF items control that carries an integer Progress value, kept between 0 and 100 by coercion,
 * and takes its default style keyed to its own type.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace DalnoVel.UIControls {
	public class WizardProgressBar : ItemsControl {
		public static DependencyProperty ProgressProperty;

		static WizardProgressBar() {
			// Default is 0 and no change callback is set, so only the coerce callback shapes
			// stored values.
			ProgressProperty = DependencyProperty.Register("Progress", typeof(Int32), typeof(WizardProgressBar), new FrameworkPropertyMetadata(0, null, new CoerceValueCallback(CoerceProgress)));
			DefaultStyleKeyProperty.OverrideMetadata(typeof(WizardProgressBar), new FrameworkPropertyMetadata(typeof(WizardProgressBar)));
		}

		public Int32 Progress {
			get { return (Int32)GetValue(ProgressProperty); }
			set { SetValue(ProgressProperty, value); }
		}

		/// <summary>
		/// Clamps rather than rejects: setting 150 yields 100, and -5 yields 0.
		/// </summary>
		private static object CoerceProgress(DependencyObject target, object value) {
			int percent = (int)value;
			if (percent < 0)
				percent = 0;
			else if (percent > 100)
				percent = 100;
			return percent;
		}

	}
}
