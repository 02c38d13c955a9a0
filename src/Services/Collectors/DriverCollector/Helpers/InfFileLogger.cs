/*
 * Writes a header and the quoted paths of a list of INF files to the log as one message inside
 * braces. Each path sits on its own tab-indented line ending with a comma; two files a.inf and
 * b.inf give two lines of the form tab, "a.inf",. A null list or any other failure is logged and
 * not thrown.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Installer.Core.Services.Readers.InfFilesReader.InfFileModels;
using Installer.Core.Utilities.Logging;

namespace Installer.Core.Services.Collectors.DriverCollector.Helpers
{
    public class InfFileLogger : IInfFileLogger
    {
        public void Log(string collectionHeader, ICollection<IInfFile> infFiles)
        {
            try
            {
                if (infFiles is null)
                {
                    // Caught by the handler below, so a null list only produces a logged
                    // exception.
                    throw new ArgumentNullException(nameof(infFiles));
                }

                StringBuilder sb = new StringBuilder();
                sb.AppendLine();
                sb.AppendLine(collectionHeader);
                sb.AppendLine("{");
                foreach (var inf in infFiles)
                {
                    sb.Append("\t\"").Append(inf.InfFilePath).AppendLine("\",");
                }

                sb.AppendLine("}");
                Logger.Message(sb.ToString());
            }
            catch (Exception e)
            {
                Logger.Exception(e, $"Something went wrong while logging list of the INF files.");
            }
        }
    }
}
