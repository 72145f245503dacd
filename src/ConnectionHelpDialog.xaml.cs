/*
 * Lets the user trigger encoder rotations on the device from eight buttons. Each button passes its
 * 1-based number through a helper that converts it to the 0-based index the device method takes.
 */
using System.Windows;
using System.Windows.Controls;

namespace DradeTia
{
   /// <summary>
   /// Interaction logic for ConnectionHelpDialog.xaml
   /// </summary>
   public partial class ConnectionHelpDialog : DialogPage
   {
      D400 CurrentDevice;

      public ConnectionHelpDialog(D400 CurrentDevice)
      {
         InitializeComponent();
         this.CurrentDevice = CurrentDevice;
      }

      private void BtnClose_Click(object sender, RoutedEventArgs e)
      {
         CloseMe();
      }

      /// <summary>
      /// This returns true for both values of forced and does nothing else.
      /// </summary>
      public override bool Close(bool forced)
      {
         return true;
      }

      void SimulateEncoderRotation(byte no)
      {
         // Button 1 becomes index 0 and button 8 becomes index 7. The byte cast would wrap 0 to
         // 255, but the handlers only pass 1 to 8.
         CurrentDevice.SimulateEncoderRotation((byte)(no-1));
      }

      private void Btn1_Click(object sender, RoutedEventArgs e)
      {
         SimulateEncoderRotation(1);
      }

      private void Btn2_Click(object sender, RoutedEventArgs e)
      {
         SimulateEncoderRotation(2);
      }

      private void Btn3_Click(object sender, RoutedEventArgs e)
      {
         SimulateEncoderRotation(3);
      }

      private void Btn4_Click(object sender, RoutedEventArgs e)
      {
         SimulateEncoderRotation(4);
      }

      private void Btn5_Click(object sender, RoutedEventArgs e)
      {
         SimulateEncoderRotation(5);
      }

      private void Btn6_Click(object sender, RoutedEventArgs e)
      {
         SimulateEncoderRotation(6);
      }

      private void Btn7_Click(object sender, RoutedEventArgs e)
      {
         SimulateEncoderRotation(7);
      }

      private void Btn8_Click(object sender, RoutedEventArgs e)
      {
         SimulateEncoderRotation(8);
      }
   }
}
