/*
 * A user control whose Value, bound two-way by default, both drives and follows an inner combo
 * box. The combo box lists every member of Value's enum type with its localized text. Setting an
 * enum Value rebuilds the list only when the enum type changes, then selects the value. A user's
 * choice is written back to Value and raises SelectionChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using TelneVia.Common.Localization;

namespace TelneVia.Common.Controls
{
	/// <summary>
	/// A combo box that lists the values of the enum that its Value holds.
	/// </summary>
	public partial class EnumComboBox : UserControl
	{
		public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(nameof(Value), typeof(object), typeof(EnumComboBox),
			new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));

		public object Value
		{
			get { return GetValue(ValueProperty); }
			set { SetValue(ValueProperty, value); }
		}

		public event EventHandler SelectionChanged;

		public EnumComboBox()
		{
			InitializeComponent();
		}

		private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var box = (EnumComboBox)d;
			// A null or non-enum Value leaves the list and the selection as they were.
			if (e.NewValue is Enum value)
			{
				// The first enum after null always rebuilds the list, because null has no type.
				// Another member of the same enum keeps the existing items.
				if (e.OldValue?.GetType() != value.GetType())
				{
					// Each item shows its text and holds its value.
					box.cbo.ItemsSource = Enum.GetValues(value.GetType()).Cast<Enum>()
						.Select(v => new KeyValuePair<Enum, string>(v, LocalizationProvider.GetEnumText(v))).ToList();
				}
				// Selecting here fires cbo_SelectionChanged, which assigns the selection back to
				// Value and raises SelectionChanged, so changes made from code also reach its
				// subscribers.
				box.cbo.SelectedValue = value;
			}
		}

		private void cbo_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// SelectedValue is null when nothing is selected, for example right after ItemsSource
			// is replaced; skipping that keeps Value from being set to null.
			if (cbo.SelectedValue == null) return;
			Value = cbo.SelectedValue;
			SelectionChanged?.Invoke(this, e);
		}
	}
}
