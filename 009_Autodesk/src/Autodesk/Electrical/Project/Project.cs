using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AceMgdUtils;

namespace Autodesk.Electrical.Project
{
    public partial class Project
    {
        private string m_projectFile;

        /// <summary>The project of the given project file (.wdp).</summary>
        internal Project(string projectFile)
            : this()
        {
            m_projectFile = Path.GetFullPath(projectFile);
        }

        /// <summary>The project's id: the full path of its project file.</summary>
        public string GetProjectID()
        {
            return m_projectFile ?? string.Empty;
        }

        /// <summary>The project's database: beside its project file, of its name, with the extension .mdb.</summary>
        public string GetDbFullPath()
        {
            return string.IsNullOrEmpty(m_projectFile) ? string.Empty : Path.ChangeExtension(m_projectFile, ".mdb");
        }

        /// <summary>
        /// The project's drawings by their index in the project (from 1), in the order of the
        /// project file, each as a full path; a relative path is taken from the project's folder.
        /// </summary>
        public Dictionary<int, string> GetFileIds()
        {
            var fileIds = new Dictionary<int, string>();
            foreach (string drawing in ReadDrawings())
                fileIds.Add(fileIds.Count + 1, drawing);
            return fileIds;
        }

        /// <summary>
        /// Reads the project's link data: with local true, the local project's path and GUID; else
        /// the linked electromechanical project's file and GUID. Data never saved reads as empty
        /// strings; false when it cannot be read.
        /// </summary>
        public bool GetProjectData(ref string path, ref string guid, bool local)
        {
            if (string.IsNullOrEmpty(m_projectFile))
                return false;

            using (AepxProjFiler filer = new AepxProjFiler(LinkDataFile))
            using (AceProjData data = new AceProjData())
            {
                AceProjData read = data;
                if (!filer.GetProjectData(ref read))
                    return false;
                path = read.GetData(local ? AceProjData.ProjDataType.LocalProjPath : AceProjData.ProjDataType.EmxFilePath);
                guid = read.GetData(local ? AceProjData.ProjDataType.LocalProjGUID : AceProjData.ProjDataType.EmxGUID);
                return true;
            }
        }

        /// <summary>
        /// Saves the local project's path and GUID (local true), or the linked project's file and
        /// GUID, keeping the other pair of the link data; false when it cannot be saved.
        /// </summary>
        public bool UpdateProjectData(string path, string guid, bool local)
        {
            if (string.IsNullOrEmpty(m_projectFile))
                return false;

            try
            {
                using (AepxProjFiler filer = new AepxProjFiler(LinkDataFile))
                using (AceProjData data = new AceProjData())
                {
                    AceProjData read = data;
                    if (!filer.GetProjectData(ref read))
                        return false;
                    data.SetData(local ? AceProjData.ProjDataType.LocalProjPath : AceProjData.ProjDataType.EmxFilePath, path);
                    data.SetData(local ? AceProjData.ProjDataType.LocalProjGUID : AceProjData.ProjDataType.EmxGUID, guid);
                    return filer.SaveProjectData(data);
                }
            }
            catch (IOException)
            {
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
        }

        /// <summary>
        /// Writes a copy of the project file in which every drawing is named by its full path;
        /// false when the project file cannot be read or the copy written.
        /// </summary>
        public bool CopyWDPWithAbsoluteFilePath(string targetFile)
        {
            if (string.IsNullOrEmpty(m_projectFile) || string.IsNullOrEmpty(targetFile))
                return false;

            try
            {
                string folder = Path.GetDirectoryName(m_projectFile);
                IEnumerable<string> lines = File.ReadAllLines(m_projectFile)
                    .Select(line => ProjectUtil.IsProjectDrawing(line) ? Path.GetFullPath(Path.Combine(folder, line.Trim())) : line);
                File.WriteAllLines(targetFile, lines.ToArray());
                return true;
            }
            catch (IOException)
            {
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
        }

        /// <summary>The file of the project's link data: beside the project file, with the extension .aepx.</summary>
        private string LinkDataFile
        {
            get { return Path.ChangeExtension(m_projectFile, ".aepx"); }
        }

        private IEnumerable<string> ReadDrawings()
        {
            if (string.IsNullOrEmpty(m_projectFile) || !File.Exists(m_projectFile))
                return Enumerable.Empty<string>();

            string folder = Path.GetDirectoryName(m_projectFile);
            return ProjectUtil.GetProjectDrawings(m_projectFile)
                .Select(drawing => Path.GetFullPath(Path.Combine(folder, drawing)))
                .ToList();
        }
    }
}
