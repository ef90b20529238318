/*
 * An ArrayList base for the syntax lists that also exposes ISyntaxCollection. Per-entry accessors
 * (key, name, label, value, level, substring) are virtual; here they return empty strings or -1
 * for subclasses to override. The class also holds display flags, a selected index, an image list
 * and two event hooks. Persistence uses XmlSerializer over ItemType(): CreateData builds the
 * object to write and LoadData takes the deserialized one. ItemType returns null here, so saving
 * and loading report false unless overridden. Many ISyntaxCollection members are explicit and
 * forward to differently named public methods. Errors are written to ErrorLog and returned as
 * false.
 */
using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;
using VelneNo.Common;

namespace VelneNo.Syntax
{
	internal partial class SerialItemList : System.Collections.ArrayList, ISyntaxCollection, System.Collections.IList, System.Collections.ICollection, System.Collections.IEnumerable
	{
        /// <summary>
        /// -1 means nothing is selected, as set by the constructor.
        /// </summary>
        private int selectedIndex;
        private ImageList imageList;
        private bool showHeader;
        private bool allowEdit;
        private bool isSorted;
        private string caption;
        private NodeExpandingEventHandler nodeExpanding;
        private NodeEventHandler2 selectionChanged;

        /// <summary>
        /// Null turns off XML saving and loading for the list.
        /// </summary>
        protected virtual Type ItemType()
        {
            return null;
        }

        protected internal virtual bool CanEdit()
        {
            return false;
        }

        #region Events
        /// <summary>
        /// Handlers run only if any are subscribed through SubscribeAdded.
        /// </summary>
        public virtual void OnNodeExpanding(object number0, NodeExpandingEventArgs rectangle1)
        {
            if (nodeExpanding != null)
            {
                nodeExpanding(number0, rectangle1);
            }
        }

        public virtual void OnSelectionChanged(object number0, ChangeEventArgs list1)
        {
            if (selectionChanged != null)
            {
                selectionChanged(number0, list1);
            }
        }
        #endregion

        public virtual string GetLabel(int number0)
        {
            return string.Empty;
        }

        public virtual string GetName(int number0)
        {
            return string.Empty;
        }

        public virtual int FindIndex(string string0, bool boolean1)
        {
            // Linear scan against GetKeyAt; boolean1 true makes the match case-sensitive, and -1
            // means none. E.g. with keys "For" and "if", FindIndex("for", false) returns 0.
            for (int interface0 = 0; interface0 < Count; ++interface0)
            {
                if (string.Compare(string0, GetKeyAt(interface0), !boolean1) == 0)
                {
                    return interface0;
                }
            }
            return -1;
        }

        int ISyntaxCollection.IndexOfLabel(string string0, bool boolean1)
        {
            return FindIndex(string0, boolean1);
        }

        public virtual int GetLevelAt(int number0)
        {
            return -1;
        }

        public virtual string GetNameAt(int number0)
        {
            return string.Empty;
        }

        public virtual string SubstringAt(int number0, int number1)
        {
            return string.Empty;
        }

        bool ISyntaxCollection.IsValidIndex(int number0)
        {
            // IsValidIndex maps to IsColumnVisible, which is false in the base, so callers that
            // skip invalid columns get nothing from it.
            return IsColumnVisible(number0);
        }

        public virtual bool IsColumnVisible(int number0)
        {
            return false;
        }

        public virtual string GetKeyAt(int number0)
        {
            return string.Empty;
        }

        public virtual string GetValueAt(int number0)
        {
            return string.Empty;
        }

        /// <summary>
        /// The list this one was opened from, null at the top.
        /// </summary>
        public virtual ISyntaxCollection GetChildList()
        {
            return null;
        }

        ISyntaxCollection ISyntaxCollection.Clone()
        {
            // Clone returns the parent list from GetChildList, not a copy of this list.
            return GetChildList();
        }

        public bool Load(string string0)
        {
            try
            {
                // This method writes: FileMode.Create creates or truncates the file before SaveTo
                // fills it. Failures opening the file are logged and give false.
                FileStream stream0=new FileStream(
                    string0, 
                    FileMode.Create, FileAccess.Write,
                    FileShare.ReadWrite);
                bool boolean0;
                try
                {
                    StreamWriter writer0=new StreamWriter(stream0);
                    try
                    {
                        boolean0=
                            SaveTo(writer0);
                    }
                    finally
                    {
                        // The writer is closed before the stream, on every path.
                        writer0.Close();
                    }
                }
                finally
                {
                    stream0.Close();
                }
                return boolean0;
            }
            catch(Exception except0)
            {
                ErrorLog.Write(except0);
                return false;
            }
        }
        
        bool ISyntaxCollection.Contains(string string0)
        {
            return Load(string0);
        }

        public bool SaveTo(TextWriter writer0)
        {
            if (ItemType()==null)
            {
                return false;
            }
            XmlSerializer serializer0=new XmlSerializer(ItemType());
            try
            {
                serializer0.Serialize(writer0, CreateData());
                return true;
            }
            catch (Exception exception0)
            {
                // Partial output is flushed before logging; the caller's writer is not closed
                // here.
                writer0.Flush();
                ErrorLog.Write(exception0);
                return false;
            }
        }

        public bool SaveToStream(Stream stream0)
        {
            // Closing the StreamWriter also closes the given stream.
            TextWriter writer0=new StreamWriter(stream0);
            try
            {
                return SaveTo(writer0);
            }
            finally
            {
                writer0.Close();
            }
        }

        public bool Title(string string0)
        {
            try
            {
                // This method reads: FileMode.Open requires an existing file, and a missing one is
                // logged and gives false.
                FileStream stream0=new FileStream(
                    string0, 
                    FileMode.Open, FileAccess.Read,
                    FileShare.ReadWrite);
                bool boolean0;
                try
                {
                    StreamReader reader0=new StreamReader(stream0);
                    try
                    {
                        boolean0=
                            LoadFrom(reader0);
                    }
                    finally
                    {
                        reader0.Close();
                    }
                }
                finally
                {
                    stream0.Close();
                }
                return boolean0;
            }
            catch(Exception except0)
            {
                ErrorLog.Write(except0);
                return false;
            }
        }
        
        bool ISyntaxCollection.Load(string string0)
        {
            return Title(string0);
        }

        public bool LoadFrom(TextReader reader0)
        {
            if (ItemType()==null)
            {
                return false;
            }
            XmlSerializer serializer0=new XmlSerializer(ItemType());
            try
            {
                // LoadData receives the object only after Deserialize succeeds; an exception in
                // either step is logged and gives false.
                LoadData(serializer0.Deserialize(reader0));
                return true;
            }
            catch (Exception exception0)
            {
                ErrorLog.Write(exception0);
                return false;
            }
        }

        public bool LoadFromStream(Stream stream0)
        {
            // Closing the StreamReader also closes the given stream.
            TextReader reader0=new StreamReader(stream0);
            try
            {
                return LoadFrom(reader0);
            }
            finally
            {
                reader0.Close();
            }
        }

		public string[] GetNames()
		{
			// Each of these snapshot arrays holds one element per entry, taken from the virtual
			// accessor.
			string[] array = new string[Count];
			for (int index = 0; index < Count; ++index)
			{
				array[index] = GetNameAt(index);
			}
			return array;
		}

		string[] ISyntaxCollection.Labels()
		{
			return GetNames();
		}

		public int[] GetLevels()
		{
			int[] array = new int[Count];
			for (int index = 0; index < Count; ++index)
			{
				array[index] = GetLevelAt(index);
			}
			return array;
		}

        int[] ISyntaxCollection.Indexes()
		{
			return GetLevels();
		}

		public string[] GetValues()
		{
			string[] array = new string[Count];
			for (int index = 0; index < Count; ++index)
			{
				array[index] = GetValueAt(index);
			}
			return array;
		}

		string[] ISyntaxCollection.Names()
		{
			return GetValues();
		}

		/// <summary>
		/// Number of text columns an entry shows.
		/// </summary>
		public virtual int ColumnCount()
		{
			return 0;
		}

		public int SelectedIndex()
		{
			return selectedIndex;
		}

		int ISyntaxCollection.Capacity()
		{
			// The interface's Capacity get and set both map to the selected index.
			return SelectedIndex();
		}
		
		public void SelectedIndex(int number0)
		{
			selectedIndex=number0;
		}
		
		void ISyntaxCollection.Capacity(int number0)
		{
			SelectedIndex(number0);
		}
		
		ImageList ISyntaxCollection.Images()
		{
			return GetImages();
		}
		public virtual ImageList GetImages()
		{
			return imageList;
		}
		
		public virtual void SetImages(ImageList list0)
		{
			imageList=list0;
		}

		void ISyntaxCollection.Images(ImageList list0)
		{
			SetImages(list0);
		}
		
		public bool ShowImages()
		{
			// Returns the showHeader flag, the same flag that ShowHeader sets.
			return showHeader;
		}
		
		public void ShowHeader(bool boolean0)
		{
			showHeader=boolean0;
		}

		void ISyntaxCollection.ShowImages(bool boolean0)
		{
			ShowHeader(boolean0);
		}
		
		public bool IsSorted()
		{
			// Returns allowEdit, set by AllowEdit and ISyntaxCollection.IsSorted(bool). The
			// isSorted field is separate and is reached through IsSorted3, IsSorted2 and
			// ISyntaxCollection.IsReadOnly.
			return allowEdit;
		}
		
		public void AllowEdit(bool boolean0)
		{
			allowEdit=boolean0;
		}

		void ISyntaxCollection.IsSorted(bool boolean0)
		{
			AllowEdit(boolean0);
		}

		public bool IsSorted3()
		{
			return isSorted;
		}

		bool ISyntaxCollection.IsReadOnly()
		{
			return IsSorted3();
		}

		public void IsSorted2(bool boolean0)
		{
			isSorted=boolean0;
		}
		
		void ISyntaxCollection.IsReadOnly(bool boolean0)
		{
			IsSorted2(boolean0);
		}
		
		public string Title()
		{
			// Returns the caption set by Caption.
			return caption;
		}
		
		public void Caption(string string0)
		{
			caption=string0;
		}

		void ISyntaxCollection.Title(string string0)
		{
			Caption(string0);
		}
		
		public virtual string Key()
		{
			return string.Empty;
		}

		public virtual object CreateData()
		{
			return null;
		}

		public virtual void LoadData(object object0)
		{
		}
		
		public void SubscribeAdded(NodeExpandingEventHandler handler0)
		{
			// nodeExpanding is raised by OnNodeExpanding, and selectionChanged, used by the
			// Removed pair, is raised by OnSelectionChanged.
			nodeExpanding+=handler0;
		}

		public void UnsubscribeAdded(NodeExpandingEventHandler handler0)
		{
			nodeExpanding-=handler0;
		}
		
		public void SubscribeRemoved(NodeEventHandler2 handler0)
		{
			selectionChanged+=handler0;
		}

		public void UnsubscribeRemoved(NodeEventHandler2 handler0)
		{
			selectionChanged-=handler0;
		}

        public SerialItemList()
		{
			// Defaults: nothing selected, header shown, empty caption; every subclass shown here
			// turns the header off.
			selectedIndex=-1;
			showHeader=true;
			caption=string.Empty;
		}
	}
}
