/*
 * Declares a templated control that shows a header text and a status text, with a success flag and
 * the brush used for the status. It has no drawing or logic of its own, and its appearance comes
 * from the default style found for its type.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Launcher.Controls
{
	public class UpdateElement : Control
	{
		public static readonly DependencyProperty HeaderTextProperty;
		public static readonly DependencyProperty StatusTextProperty;
		public static readonly DependencyProperty IsSuccessProperty;
		public static readonly DependencyProperty StatusForegroundProperty;
		static UpdateElement()
		{
			// Without a style keyed to UpdateElement, the control has no template and draws
			// nothing.
			DefaultStyleKeyProperty.OverrideMetadata(typeof(UpdateElement), new FrameworkPropertyMetadata(typeof(UpdateElement)));
			// Defaults are empty texts, false and a red brush. AffectsRender makes every change
			// redraw the control.
			HeaderTextProperty = DependencyProperty.Register("HeaderText", typeof(string), typeof(UpdateElement), new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.AffectsRender));
			StatusTextProperty = DependencyProperty.Register("StatusText", typeof(string), typeof(UpdateElement), new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.AffectsRender));
			IsSuccessProperty = DependencyProperty.Register("IsSuccess", typeof(bool), typeof(UpdateElement), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender));
			// StatusForeground is separate from IsSuccess here, so setting IsSuccess alone leaves
			// the brush red.
			StatusForegroundProperty = DependencyProperty.Register("StatusForeground", typeof(Brush), typeof(UpdateElement), new FrameworkPropertyMetadata(Brushes.Red, FrameworkPropertyMetadataOptions.AffectsRender));
		}

		public string HeaderText
		{
			get { return (string)GetValue(HeaderTextProperty); }
			set { SetValue(HeaderTextProperty, value); }
		}
		public string StatusText
		{
			get { return (string)GetValue(StatusTextProperty); }
			set { SetValue(StatusTextProperty, value);}
		}
		public bool IsSuccess
		{
			get { return (bool)GetValue(IsSuccessProperty); }
			set { SetValue(IsSuccessProperty, value);}
		}
		public Brush StatusForeground
		{
			get { return (Brush)GetValue(StatusForegroundProperty); }
			set { SetValue(StatusForegroundProperty, value); }
		}
	}
}
