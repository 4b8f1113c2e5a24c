/*
 * Label that runs an ICommand when tapped, through a TapBehavior attached at construction. Setting
 * Command hands it to the behavior and moves the CanExecuteChanged subscription to the new
 * command. IsEnabled is kept equal to CanExecute for the behavior's CommandParameter.
 */
using DorvaLix.Xamarin.Forms.Behaviors;
using Xamarin.Forms;

namespace DorvaLix.Xamarin.Forms.UI
{
    using System;
    using System.Windows.Input;

    public class LabelButton : Label
	{
		public static readonly BindableProperty CommandProperty = BindableProperty.Create( "Command", typeof( ICommand ), typeof( LabelButton ), null, propertyChanged: ( b, o, n ) => ( (LabelButton) b ).UpdateCommand( (ICommand) o ) );
		private readonly TapBehavior _tap;
		/// <summary>
		/// Stays false until the first UpdateCommand, which skips unsubscribing before then.
		/// </summary>
		private bool _commandSet;

		public LabelButton()
		{
			_tap = new TapBehavior();
			Behaviors.Add( _tap );
		}

		public ICommand Command
		{
			get { return (ICommand) GetValue( CommandProperty ); }
			set { SetValue( CommandProperty, value ); }
		}

		private void Command_CanExecuteChanged( object sender, EventArgs e )
		{
			// A null Command disables the label.
			IsEnabled = Command?.CanExecute( _tap.CommandParameter ) ?? false;
		}

		private void UpdateCommand( ICommand oldCommand )
		{
			_tap.Command = Command;

			// Detaches from the replaced command, so it no longer drives IsEnabled.
			if( oldCommand != null && _commandSet )
			{
				oldCommand.CanExecuteChanged -= Command_CanExecuteChanged;
			}

			if( Command != null )
			{
				Command.CanExecuteChanged += Command_CanExecuteChanged;
			}

			_commandSet = true;

			// Checked at once so IsEnabled matches the new command without waiting for it to raise
			// CanExecuteChanged.
			Command_CanExecuteChanged( this, EventArgs.Empty );
		}
	}
}
