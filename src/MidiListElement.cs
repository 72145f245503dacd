/*
 * A numbered list entry carrying a brush that raises a change notification when replaced, so a
 * bound display can recolour it.
 */
using System.ComponentModel;
using System.Windows.Media;

namespace DradeTia {
	public class MidiListElement : INotifyPropertyChanged {
		public event PropertyChangedEventHandler PropertyChanged;
		protected void OnPropertyChanged(string name) {
			PropertyChangedEventHandler handler = this.PropertyChanged;
			if (handler != null) handler(this, new PropertyChangedEventArgs(name));
		}

		/// <summary>
		/// Every entry starts white; changes to No raise no event.
		/// </summary>
		private SolidColorBrush _Col = new SolidColorBrush(Colors.White);

		public MidiListElement(byte No) {
			this.No = No;
		}
		public byte No { get; set; }
		public SolidColorBrush Col {
			get { return this._Col; }
			set {
				this._Col = value;
				this.OnPropertyChanged("Col");
			}
		}
	}
}
