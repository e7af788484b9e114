/*
 * Joins the messages of an exception chain into one string, and declares a delegate that returns
 * string arrays for a data structure object.
 */
using System;

namespace DRAVEVIO.PCM.ObjectTypes.FI.SPACOMxx
{
	public class Helper
	{
        public static string GetInnerErrors(Exception exception)
        {
            string errMsg = "";

            while (exception != null)
            {
                // Empty messages are skipped. The first kept message gets a trailing newline and
                // later ones a leading newline, so A, B, C give "A\n\nB\nC".
                if (errMsg.Equals("") && exception.Message.Equals("") == false)
                   errMsg = exception.Message + "\n";
                else
                     if (exception.Message.Equals("") == false)
                        errMsg += "\n" + exception.Message;

                exception = exception.InnerException;
            }

            // A null exception gives an empty string.
            return errMsg;
        }
    }

	/// <summary> Defines a delegate for updating dynamic enum texts. </summary>
    public delegate string[] GetDynamicEnumListContentsDelegate(DRAVEVIO.PCM.Data.IDataStructureObject dso);
}
