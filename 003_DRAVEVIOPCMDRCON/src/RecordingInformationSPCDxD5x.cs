/*
 * Describes one recording as a row of a DataTable. CreateDataTableColumns adds seven string
 * columns with defaults, and CreateDataTableRows then updates the row whose RecordingIdentity
 * matches or appends a new one. A frequency of -1 and empty strings mean unset, which leaves the
 * existing or default column value. SystemFreq must be set before TotalRecordingTime, because that
 * setter converts using the current frequency.
 */
using System;
using System.Data;


namespace DRAVEVIO.PCM.DRCON
{
	/// <summary>
	/// Summary description for RecordingInformationSPCDxD5x.
	/// </summary>
	public class RecordingInformationSPCDxD5x : IRecordingInformation
	{
		private int systemFreq=-1;
		private string IedName="SPCD3D53";
		private string trigDateTime=String.Empty;
		private string totalRecordingTime="";
		private int recordingIdentity=-1;
		private string objectName=String.Empty;
		private string stationName=String.Empty;

		
		public RecordingInformationSPCDxD5x()
		{
			systemFreq=-1;
			IedName="SPCD3D53";
			trigDateTime="";
			totalRecordingTime="";
			recordingIdentity = -1;
		}

		#region IRecordingInformation Members

		/// <summary>
		/// Must run on the table before CreateDataTableRows, which writes to these columns by name.
		/// </summary>
		public void CreateDataTableColumns(DataTable dataTable)
		{
			//SPCU102 generates 6 column and 1 extra added for partitioning
			
			DataColumn column;
			//RECORDING ID Column Index-0
			column=new DataColumn();
			column.DataType=System.Type.GetType("System.String");
			column.AllowDBNull=false;
			column.Caption="RecordingIdentity";
			column.ColumnName="RecordingIdentity";
			column.DefaultValue="No-value";
			dataTable.Columns.Add(column);
			
			//TOTAL RECORDING TIME Column Index-1
			column=new DataColumn();
			column.DataType=System.Type.GetType("System.String");
			column.AllowDBNull=false;
			column.Caption="total Recording Time";
			column.ColumnName="TotalRecordingTime";
			column.DefaultValue="No-value";
			dataTable.Columns.Add(column);
			
			//SYSTEM FREQUENCY Column Index-2
			column=new DataColumn();
			column.DataType=System.Type.GetType("System.String");
			column.AllowDBNull=false;
			column.Caption="Line Frequency";
			column.ColumnName="SystemFreq";
			column.DefaultValue="No-value";
			dataTable.Columns.Add(column);
			
			//IED Name Column Index-3
			column=new DataColumn();
			column.DataType=System.Type.GetType("System.String");
			column.AllowDBNull=false;
			column.Caption="IED Name";
			column.ColumnName="IEDid";
			column.DefaultValue="SPCD3D53";
			dataTable.Columns.Add(column);
			
			//TRIGERRING TIME Column Index-4
			column=new DataColumn();
			column.DataType=System.Type.GetType("System.String");
			// TrigDateTime is the only column that accepts DBNull.
			column.AllowDBNull=true;
			column.Caption="Trigger Time";
			column.ColumnName="TrigDateTime";
			column.DefaultValue="No-value";
			dataTable.Columns.Add(column); 
	
			//SUBSTATION Column Index-5
			column=new DataColumn();
			column.DataType=System.Type.GetType("System.String");
			column.AllowDBNull=false;
			column.Caption="Stn Name";
			column.ColumnName="StationId";
			column.DefaultValue="Substation";
			dataTable.Columns.Add(column);
			
			column=new DataColumn();
			column.DataType=System.Type.GetType("System.String");
			column.AllowDBNull=false;
			column.Caption="Obj Name";
			column.ColumnName="ObjectId";
			column.DefaultValue="SPACOM Module";
			dataTable.Columns.Add(column);	
			
		}

		public int RecordingIdentity
		{
			get { return recordingIdentity;}
			set { recordingIdentity = value;}
		}

		public void CreateDataTableRows(DataTable dataTable)
		{
			DataRow row=null;
	
			string exp="RecordingIdentity="+recordingIdentity;
			
			// Finds rows through a filter expression; only the first match is updated, so other
			// rows with the same identity stay unchanged.
			DataRow[] foundRows=dataTable.Select(exp);
            
			if (foundRows.Length>0)
			{
				row=foundRows[0];
			}
			else
			{
			// The new row is not part of the table until it is added after EndEdit.
			row=dataTable.NewRow();
			}	
				
			// BeginEdit and EndEdit group the assignments into one edit of the row.
			row.BeginEdit();
			row["RecordingIdentity"]=RecordingIdentity.ToString();	
			
			if (SystemFreq!=-1)
			{
				row["SystemFreq"]=SystemFreq;
			}
			
			if (IEDName.Length!=0)
			{
				row["IEDid"]=IEDName;
			}
			
			if (StationName.Length!=0)
			{
				row["StationId"]=StationName;
			}

			if (ObjectName.Length!=0)
			{
				row["ObjectId"]=ObjectName;
			}

			if (TrigDateTime.Length!=0)
			{
				row["TrigDateTime"]=TrigDateTime;
			}

			if (SystemFreq!=-1)
			{
				row["SystemFreq"]=SystemFreq;
			}
			if (TotalRecordingTime.Length!=0)
			{
				row["TotalRecordingTime"]=TotalRecordingTime;
			}
			row.EndEdit();
			
			// Only a new row is added, since a found row already belongs to the table.
			if (foundRows.Length==0)
			{
				dataTable.Rows.Add(row);
			}
		}

		public string IEDName
		{
			get { return IedName; }
			set { IedName = value;}
		}

		public string TrigDateTime
		{
			get { return trigDateTime;}
			set { trigDateTime = value;}
		}


		public int SystemFreq
		{
			get { return systemFreq;}
			set { systemFreq = value;}
		}

		public string TotalRecordingTime
		{
			get { return totalRecordingTime;}
			// Parses the value as a double, divides it by SystemFreq, multiplies by 1000 and
			// rounds to an int, so "500" at 50 gives "10000". Left at -1 the result is "-500000",
			// and at 0 the infinite quotient makes Convert.ToInt32 throw OverflowException.
			// double.Parse uses the current culture.
			set { totalRecordingTime = Convert.ToString(Convert.ToInt32(double.Parse(value)*1/(double)SystemFreq*1000));}
		}

		
		public string ObjectName
		{
			get { return objectName;}
			set { objectName = value;}
		}

		public string StationName
		{
			get { return stationName;}
			set { stationName = value;}
		}


		#endregion
	}
}
