/*
 * Keeps IRecordingInformation items in a CollectionBase list and renders them as one DataTable.
 * GetDataTable takes the columns from the first item only, then lets every item write its rows;
 * the table is cached in a field, so later calls reuse it.
 */
using System;
using System.Collections;
using System.Data;

namespace DRAVEVIO.PCM.DRCON
{
    public class RecordingInformationCollection: CollectionBase
    {
        /// <summary>
        /// Null until the first successful GetDataTable call, then kept for the life of the
        /// collection.
        /// </summary>
        private DataTable dataTable = null;

        public RecordingInformationCollection()
        {
            dataTable = null;
        }

        public IRecordingInformation this[int index]
        {
            get
            {
                return (IRecordingInformation)List[index];
            }
            set
            {
                List[index] = value;
            }
        }

        public int Add(IRecordingInformation value)
        {
            // Invokes OnValidate and OnInsertComplete
            return List.Add(value);
        }

        public int IndexOf(IRecordingInformation value)
        {
            return List.IndexOf(value);
        }

        public void Insert(int index, IRecordingInformation value)
        {
            // Invokes OnValidate and OnInsertComplete
            List.Insert(index, value);
        }

        public void Remove(IRecordingInformation value)
        {
            // Invokes OnValidate and OnRemoveComplete
            List.Remove(value);
        }

        public bool Contains(IRecordingInformation value)
        {
            return List.Contains(value);
        }

        // Creates a datatable from the collection of recording information data.
        public DataTable GetDataTable()
        {
            // On later calls the cached table is reused as is, and the loop below runs
            // CreateDataTableRows for every item on it again.
            if(dataTable == null)
            {
                dataTable = new DataTable();

                // Only the first item defines the columns, so every item writes its rows against
                // that item's column layout.
                if(List.Count > 0)
                {
                    ((IRecordingInformation)List[0]).CreateDataTableColumns(dataTable);
                }
                else
                {
                    // Resetting to null before throwing leaves no half-built table behind, so a
                    // call made after an Add starts afresh.
                    dataTable = null;
                    throw new Exception("Datatable unavailable!");
                }
            }

		    foreach(IRecordingInformation recordingInfo in List)
		    {
			    recordingInfo.CreateDataTableRows(dataTable);
		    }

            return dataTable;
        }


        // Implementation of collection methods
        protected override void OnInsert(int index, Object value)
        {
        }

        protected override void OnRemove(int index, Object value)
        {
        }

        protected override void OnSet(int index, Object oldValue, Object newValue)
        {
        }

        protected override void OnValidate(Object value)
        {
        }
    }
}
