using System.Data;

namespace DRAVEVIO.PCM.DRCON
{
    /// <summary>
    /// Summary description for IRecordingInformation.
    /// </summary>
    public interface IRecordingInformation
    {
		// Create a datatable and primary key
        void CreateDataTableColumns(DataTable dataTable);

        // Method to add in a new row to a datatable
        void CreateDataTableRows(DataTable dataTable);
	}
}
