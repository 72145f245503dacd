using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Text;

namespace DradeTia
{
    public class PresetElement : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Name is stored as UTF-16 little-endian bytes in a 60-byte buffer, terminated and padded
        /// with 0xFF.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged([CallerMemberName] string propName = null)
        {
            //handlers is either null or a value
            PropertyChangedEventHandler handlers = PropertyChanged;
            //sender is the object which value has changed. 
            //PropertyChangedEventArgs  is a class which contains the name of the property which value has changed
            handlers?.Invoke(this, new PropertyChangedEventArgs(propName));
        }

        public PresetElement()
        {
            // Starts as an empty name, so a preset never read has none.
            EncodedName = new byte[60];
            SetName("");
        }

        public int ID { get; set; }
        public int DisplayID
        {
            // One-based ID for display; assignments are ignored.
            get { return ID + 1; }
            set { }
        }
        private bool _IsActive;
        public bool IsActive
        {
            get { return _IsActive; }
            set
            {
                _IsActive = value;
                //Fire event
                OnPropertyChanged("IsActive");
            }
        }
        public string Name
        {
            get
            {
                string returnStr = null;
                try
                {
                    //Find end of string
                    int pos = EncodedName.Length;
                    // The first 0xFF 0xFF character marks the end of the name; a name of 60 bytes
                    // has none and runs to the end.
                    for (int i = 0; i < EncodedName.Length - 1; i += 2)
                    {
                        if (EncodedName[i] == 0xFF && EncodedName[i + 1] == 0xFF)
                        {
                            pos = i;
                            break;
                        }
                    }
                    //Marker at the start leaves empty
                    if (pos != 0)
                    {
                        //Interpret bytes as string
                        returnStr = Encoding.Unicode.GetString(EncodedName, 0, pos);
                    }
                }
                catch
                {

                }

                return returnStr;
            }
            // Assignments are ignored; SetName changes the name.
            set { }
        }

        private byte[] _EncodedName;
        public byte[] EncodedName
        {
            get { return _EncodedName; }
            set
            {
                _EncodedName = value;
                //Fire event
                OnPropertyChanged("Name");
            }
        }

        //Static
        public static bool IsValidName(string txt)
        {
            //Empty (=valid should be shown as "")
            if (string.IsNullOrWhiteSpace(txt)) { return true; }
            //Length greater 60 bytes
            if (Encoding.Unicode.GetBytes(txt).Length > 60) { return false; }
            //Seems ok
            return true;
        }

        //Functions
        //Sets EncodedName from the given text
        //Needs device to reset PresetNames
        public bool SetName(string txt)
        {
            //Check for validity
            if (!IsValidName(txt)) { return false; }
            byte[] encodedString;
            // A blank or whitespace-only name is stored as the empty marker, which Name reads back
            // as null.
            if (string.IsNullOrWhiteSpace(txt))
            {
                //If the string is empty save empty name
                encodedString = new byte[] { 0xFF, 0xFF };
            }
            else
            {
                //Encode text to Unicode
                encodedString = Encoding.Unicode.GetBytes(txt);
            }

            // Overwrites the existing buffer in place, so the EncodedName setter does not run and
            // the event is raised below. For example, "Ab" becomes 41 00 62 00 followed by 0xFF up
            // to byte 60.
            for (int i = 0; i < EncodedName.Length; i++)
            {
                if (encodedString.Length > i)
                {
                    EncodedName[i] = encodedString[i];
                }
                else
                {
                    EncodedName[i] = 0xFF;
                }
            }

            //Fire event
            OnPropertyChanged("Name");

            return true;
        }

        /// <summary>
        /// For callers that change the EncodedName contents in place, which raises no event by
        /// itself.
        /// </summary>
        public void EncodedNameChanged()
        {
            //Fire event
            OnPropertyChanged("Name");
        }
    }
}
