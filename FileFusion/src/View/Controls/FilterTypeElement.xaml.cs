/*
 * Code-behind for a user control that exposes three dependency properties: a command, its string
 * parameter and a file extension. This lets XAML bind to them, and the class adds no logic beyond
 * loading its markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace FileFusion.View.Controls;

public partial class FilterTypeElement : UserControl
{
	/// <summary>
	/// These are registered without metadata, so each defaults to null and no change callback runs.
	/// </summary>
	public static readonly DependencyProperty ActionCommandProperty = DependencyProperty.Register("ActionCommand", typeof(ICommand), typeof(FilterTypeElement));

	public static readonly DependencyProperty ExtensionProperty = DependencyProperty.Register("Extension", typeof(string), typeof(FilterTypeElement));

	public static readonly DependencyProperty ActionCommandParameterProperty = DependencyProperty.Register("ActionCommandParameter", typeof(string), typeof(FilterTypeElement));

	/// <summary>
	/// The wrappers only forward to GetValue and SetValue, because WPF bindings write the property
	/// directly and skip these setters.
	/// </summary>
	public string ActionCommandParameter
	{
		get
		{
			return (string)GetValue(ActionCommandParameterProperty);
		}
		set
		{
			SetValue(ActionCommandParameterProperty, value);
		}
	}

	public ICommand ActionCommand
	{
		get
		{
			return (ICommand)GetValue(ActionCommandProperty);
		}
		set
		{
			SetValue(ActionCommandProperty, value);
		}
	}

	public string Extension
	{
		get
		{
			return (string)GetValue(ExtensionProperty);
		}
		set
		{
			SetValue(ExtensionProperty, value);
		}
	}

	public FilterTypeElement()
	{
		InitializeComponent();
	}
}
