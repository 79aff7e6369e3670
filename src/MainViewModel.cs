/*
 * Application-wide view model that owns every shopping list and tracks which one is current. It
 * persists itself by XML-serializing its own instance to a file in isolated storage. Pages call
 * LoadData before use; it restores the saved state, or falls back to packaged sample data and then
 * to items built in code. The current list is kept by index: the getter guarantees that a list
 * exists and that the index is in range, while the setter keeps each list's Selected flag in step.
 * SaveModel writes Lists and CurrentListIndex back over the file.
 */
using System;
using System.Windows;
using System.IO.IsolatedStorage;
using System.IO;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Collections.ObjectModel;

namespace ShoppingList
{
    public class MainViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// File name within the application's isolated store, used for both loading and saving.
        /// </summary>
        [XmlIgnore]
        private const string ShoppingList = "ShoppingList.xml";

        [XmlIgnore]
        private IsolatedStorageFile _userStorage = null;

        [XmlIgnore]
        private XmlSerializer _serializer = null;

        public MainViewModel()
        {
        }

        [XmlIgnore]
        public IsolatedStorageFile UserStorage
        {
            get
            {
                if (_userStorage == null)
                {
                    // Opened lazily on first use and then reused.
                    _userStorage = IsolatedStorageFile.GetUserStoreForApplication();
                }

                return _userStorage;
            }
        }

        [XmlIgnore]
        public XmlSerializer Serializer
        {
            get
            {
                if (_serializer == null)
                {
                    // Built once for this type. Its public readable and writable members not
                    // marked XmlIgnore, namely Lists and CurrentListIndex, form the file format.
                    _serializer = new XmlSerializer(typeof(MainViewModel));
                }

                return _serializer;
            }
            set => _serializer = value; 
        }

        private int _currentListIndex;
        public int CurrentListIndex 
        { 
            get => _currentListIndex;
            set
            {
                // Notifies even when the value is unchanged, and assigning here bypasses the
                // Selected bookkeeping done by CurrentList.
                _currentListIndex = value;
                OnPropertyChanged("CurrentListIndex");
            }
        }
       
        [XmlIgnore]
        public ListViewModel CurrentList
        {
            get
            {
                // Reading the current list never fails on an empty collection, because a new list
                // named from the resource format and the current time is added first.
                if (Lists.Count == 0)
                    Lists.Add(new ListViewModel(string.Format(Resources.NewListName, DateTime.Now.ToString())));
                // After a removal the index may be past the end; the last list is current then.
                if (_currentListIndex >= Lists.Count)
                    _currentListIndex = Lists.Count - 1;

                return Lists[_currentListIndex];
            }
            set
            {
                // Set the current list to the list passed in.
                // The purpose here is to mark the current page that is being used in the UI.
                int index = Lists.IndexOf(value);
                // A list not in the collection gives -1 and leaves the index unchanged; choosing
                // the current list again only reasserts its Selected flag.
                if (index >= 0 && index != _currentListIndex)
                {
                    // The bounds check guards against an index left past the end after lists were
                    // removed.
                    if (Lists.Count > _currentListIndex && Lists[_currentListIndex] != null)
                        Lists[_currentListIndex].Selected = false;

                    _currentListIndex = index;
                    if (Lists[_currentListIndex] != null)
                        Lists[_currentListIndex].Selected = true;
                    OnPropertyChanged("CurrentList");
                }
                else
                    if (_currentListIndex < Lists.Count && Lists[_currentListIndex] != null)
                        Lists[_currentListIndex].Selected = true;
            }
        }

        private ObservableCollection<ListViewModel> _lists;
        public ObservableCollection<ListViewModel> Lists
        { 
            get 
            {
                // Created on first read so callers never see null.
                if (_lists == null)
                    _lists = new ObservableCollection<ListViewModel>();

                return _lists;
            }
            set
            {
                _lists = value;
                OnPropertyChanged("Lists");
            }
        }
 
        [XmlIgnore]
        public bool IsDataLoaded
        {
            get;
            private set;
        }

        /// <summary>
        /// If the file exists but is empty, nothing is loaded and IsDataLoaded stays false, so the
        /// next page construction tries again.
        /// </summary>
        public void LoadData()
        {
            if (this.UserStorage.FileExists(MainViewModel.ShoppingList))
            {
                using (IsolatedStorageFileStream stream = this.UserStorage.OpenFile(MainViewModel.ShoppingList, FileMode.Open))
                {
                    if (stream.Length > 0L)
                    {
                        try
                        {
                            this.DeserializeModelFromStream(stream);
                            this.IsDataLoaded = true;
                        }
                        catch (Exception)
                        {
                            // The next save overwrites the file with the sample lists, so the
                            // unreadable one is kept aside.
                            stream.Position = 0;
                            // FileMode.Create replaces any earlier backup.
                            using (var copy = this.UserStorage.OpenFile(MainViewModel.ShoppingList + ".bak", FileMode.Create))
                                stream.CopyTo(copy);
                            MessageBox.Show(Resources.WelcomeMessage, Resources.Welcome, MessageBoxButton.OK);
                            this.LoadSampleData();
                            this.IsDataLoaded = true;
                        }
                    }
                }
            }
            else
            {
                // First run: with no file yet, the welcome message is shown and the sample lists
                // are loaded.
                MessageBox.Show(Resources.WelcomeMessage, Resources.Welcome, MessageBoxButton.OK);
                this.LoadSampleData();
                this.IsDataLoaded = true;
            }
        }

        private void DeserializeModelFromStream(Stream stream)
        {
            MainViewModel mainModel = this.Serializer.Deserialize(stream) as MainViewModel;
            // Clearing first empties the old collection, so views still bound to it see it emptied
            // before the Lists notification swaps in the new one.
            this.Lists.Clear();
            this.Lists = mainModel.Lists;
            // Goes through the CurrentList setter so the Selected flags are updated; a saved
            // index past the end picks the last list.
            this.CurrentList = this.Lists[Math.Min(mainModel.CurrentListIndex, this.Lists.Count - 1)];
            // The setter notifies only when the index changes, but the list at that index is new.
            this.OnPropertyChanged("CurrentList");
        }

        public void LoadSampleData()
        {
            try
            {
                // Reads the sample XML packaged with the application; any failure in opening or
                // deserializing it falls through to CreateSampleData.
                using (var sampleModel = Application.GetResourceStream(new Uri("SampleData/ShoppingList.xml", UriKind.Relative)).Stream)
                {
                    DeserializeModelFromStream(sampleModel);
                }
            }
            catch (Exception ex)
            {
                // Argh! Failed to load sample data. Lets just create some emergency stuff.
                CreateSampleData();
            }
        }

        private void CreateSampleData()
        {
            // CurrentList creates a list if none exists, so these items always have a home; Flour
            // gets no price and stays at 0.
            CurrentList.ItemsOnList.Add(new ItemViewModel { ItemName = "Milk", Amount = 5, Price = 1.39M, Comment = "Meggle" });
            CurrentList.ItemsOnList.Add(new ItemViewModel { ItemName = "Eggs", Amount = 10, Price = 0.19M, Comment = "Agrokoka" });
            CurrentList.ItemsOnList.Add(new ItemViewModel { ItemName = "Bread", Amount = 1, Price = 1.1M, Comment = "Manja" });
            CurrentList.ItemsOnList.Add(new ItemViewModel { ItemName = "Flour", Amount = 5, Comment = "Mlin" });
        }

        public event PropertyChangedEventHandler PropertyChanged;
        internal void OnPropertyChanged(String propertyName)
        {
            var handler = PropertyChanged;
            if (null != handler)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public void SaveModel()
        {
            // FileMode.Create truncates an existing file, so each save replaces the previous state
            // completely.
            using (var stream = this.UserStorage.OpenFile(MainViewModel.ShoppingList, System.IO.FileMode.Create))
            {
                Serializer.Serialize(stream, this);
            }
        }

        public bool SyncWithDropBox()
        {
            return false;
        }
    }
}
