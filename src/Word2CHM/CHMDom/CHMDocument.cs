/*
 * Holds a help project (settings, a tree of table-of-contents nodes and a flat file list) and
 * moves it between XML project files, HTML Help .hhp/.hhc sources, a Word-exported HTML page and a
 * compiled .chm. LoadHHP, LoadHHCXML and LoadWordHtml each clear and rebuild the node tree from
 * their source, then reset FileName, WorkDirectory and Name to that source's location.
 * CompileProject reads that state, writes an .hhp and .hhc pair into WorkDirectory and runs an
 * external compiler on them. Save and Load round-trip the whole object through XmlSerializer, so
 * every public read-write property becomes part of the saved format.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using System.Xml;

namespace Word2CHM.CHMDom {
    /// <summary>
    /// CHM 文件的数据对象
    /// </summary>
    [Serializable]
    public class CHMDocument {

        /// <summary>
        /// Path of the file last saved or loaded; Save and all three loaders overwrite it.
        /// </summary>
        private string strFileName = null;

        /// <summary>
        /// Base name of the .hhp, .hhc and .chm files that CompileProject creates in WorkDirectory;
        /// each loader resets it to the loaded file's name without extension.
        /// </summary>
        private string strName = "Help"; // 工程的名称
        /// <summary>
        /// Directory that relative node paths resolve against and where compilation output is
        /// written; GetRelPath and GetAbsPath return paths unchanged while it is empty.
        /// </summary>
        private string strWorkDirectory = null; // 工作目录

        /// <summary>
        /// These four flags are written as Yes/No option lines into the .hhp file by
        /// CompileProject.
        /// </summary>
        private bool bolAutoIndex = true;
        private bool bolFullTextSearch = true;
        private bool bolBinaryIndex = true;
        private bool bolBinaryToc = true;

        /// <summary>
        /// Only Save changes this field inside this class, setting it to false; because the
        /// property is XmlIgnore, a loaded document keeps the default false.
        /// </summary>
        private bool bolModified = false;

        /// <summary>
        /// When this is null, CompileProject uses the Local of the first node, in tree order, that
        /// has one; any non-null value is written unchanged, including the empty string that
        /// LoadHHP assigns.
        /// </summary>
        private string strDefaultTopic = null;
        private string strTitle = "New help";

        private string strHelpHeaderHtml = null;
        private string strHelpFooterHtml = null;

        /// <summary>
        /// Root nodes of the table of contents; each CHMNode carries its own child list in Nodes.
        /// </summary>
        private CHMNodeList myNodes = new CHMNodeList();
        /// <summary>
        /// Relative paths listed under [FILES] in the .hhp; CompileProject adds node pages to this
        /// list, so compiling also changes the document.
        /// </summary>
        private StringList myFiles = new StringList();

        /// <summary>
        /// Standard output captured from the last CompileProject run; it is reset to empty at the
        /// start of each run.
        /// </summary>
        protected string strOutputText = "";

        #region "Public Properties"

        public CHMDocument() {
        }

        public string FileName {
            get {
                return strFileName;
            }
            set {
                strFileName = value;
            }
        }

        public string Name {
            get {
                return strName;
            }
            set {
                strName = value;
            }
        }

        public string WorkDirectory {
            get {
                return strWorkDirectory;
            }
            set {
                strWorkDirectory = value;
            }
        }

        [System.ComponentModel.DefaultValue(true)]
        public bool AutoIndex {
            get {
                return bolAutoIndex;
            }
            set {
                bolAutoIndex = value;
            }
        }

        [System.ComponentModel.DefaultValue(true)]
        public bool FullTextSearch {
            get {
                return bolFullTextSearch;
            }
            set {
                bolFullTextSearch = value;
            }
        }

        [System.ComponentModel.DefaultValue(true)]
        public bool BinaryIndex {
            get {
                return bolBinaryIndex;
            }
            set {
                bolBinaryIndex = value;
            }
        }

        [System.ComponentModel.DefaultValue(true)]
        public bool BinaryToc {
            get {
                return bolBinaryToc;
            }
            set {
                bolBinaryToc = value;
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool Modified {
            get {
                return bolModified;
            }
            set {
                bolModified = value;
            }
        }

        public string DefaultTopic {
            get {
                return strDefaultTopic;
            }
            set {
                strDefaultTopic = value;
            }
        }

        public string Title {
            get {
                return strTitle;
            }
            set {
                strTitle = value;
            }
        }

        [System.Xml.Serialization.XmlElement]
        [System.ComponentModel.Bindable(false)]
        public string HelpHeaderHtml {
            get {
                return strHelpHeaderHtml;
            }
            set {
                strHelpHeaderHtml = value;
            }
        }

        [System.Xml.Serialization.XmlElement]
        [System.ComponentModel.Bindable(false)]
        public string HelpFooterHtml {
            get {
                return strHelpFooterHtml;
            }
            set {
                strHelpFooterHtml = value;
            }
        }

        /// <summary>
        /// 获取此对象包含的节点的列表
        /// </summary>
        [System.Xml.Serialization.XmlArray]
        [System.Xml.Serialization.XmlArrayItem("Node", typeof(CHMNode))]
        [System.ComponentModel.Browsable(false)]
        public CHMNodeList Nodes {
            get {
                return myNodes;
            }
            set {
                myNodes = value;
            }
        }


        [System.Xml.Serialization.XmlArray]
        [System.Xml.Serialization.XmlArrayItem("File", typeof(string))]
        [System.ComponentModel.Browsable(false)]
        public StringList Files {
            get {
                return myFiles;
            }
            set {
                myFiles = value;
            }
        }

        /// <summary>
        /// Has no setter, so XmlSerializer leaves it out of saved project files.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public string OutputText {
            get {
                return strOutputText;
            }
        }

        #endregion

        /// <summary>
        /// 获取原始路径针对此对象的相对路径
        /// </summary>
        public string GetRelPath(string strPath) {
            // Returns the path unchanged when no work directory is set or when it is not under
            // it. The prefix test ignores case, so "C:\Help" and "c:\help\a.htm" give "a.htm".
            if (!HasContent(strWorkDirectory)) return strPath;

            // Both strings are lowercased only for the prefix test; the cut at 211 is made on the
            // original path so its casing is kept.
            string baseDir = strWorkDirectory.ToLower();

            string lowerPath = strPath.ToLower();

            if (lowerPath.StartsWith(baseDir)) {
                strPath = strPath.Substring(baseDir.Length);
                // Removes at most one leading separator left by a work directory given without a
                // trailing slash.
                if (strPath.StartsWith("/") || strPath.StartsWith("\\")) strPath = strPath.Substring(1);
                return strPath;
            }
            else {
                return strPath;
            }
        }

        /// <summary>
        /// 获取相对路径针对此对象的绝对路径
        /// </summary>
        public string GetAbsPath(string strPath) {
            // Null, empty and whitespace-only paths come back unchanged, as do all paths when no
            // work directory is set.
            if (!HasContent(strPath)) return strPath;

            if (!HasContent(strWorkDirectory)) return strPath;
            

            // Relative paths are joined to the work directory: "img\a.png" with "C:\Help" gives
            // "C:\Help\img\a.png".
            if (Path.IsPathRooted(strPath)) 
                return strPath;//绝对路径
            
                return Path.Combine(strWorkDirectory, strPath);
            
        }

        #region 处理目录数

        /// <summary>
        /// 获得文档中的所有节点
        /// </summary>
        /// <returns></returns>
        public CHMNodeList GetAllNodes() {
            // Flattens the tree in pre-order, so each parent comes before its descendants and
            // siblings keep their order; CompileProject relies on this order to choose the default
            // topic.
            CHMNodeList list = new CHMNodeList();
            InnerGetNodes(list, myNodes);
            return list;
        }

        /// <summary>
        /// Appends every node of list2 to list, recursing into each node's children before moving
        /// on to its next sibling.
        /// </summary>
        private void InnerGetNodes(CHMNodeList list, CHMNodeList list2) {

            foreach (CHMNode node in list2) {
                list.Add(node);
                InnerGetNodes(list, node.Nodes);
            }
        }
        #endregion

        #region 文件输入输出

        /// <summary>
        /// 判断字符串是否确实有内容
        /// </summary>
        /// <param name="strData"></param>
        public static bool HasContent(string strData) {
            // Returns false for null, empty or whitespace-only strings, so "  " counts as having
            // no content.
            if (strData == null || !(strData.Length > 0)) return false;

            foreach (char ch in strData) {
                if (!Char.IsWhiteSpace(ch)) return true;
            }

            return false;
        }

        public CHMNode GetNodeByFileName(string fileName) {
            return GetNodeByFileName(Nodes, fileName);
        }

        /// <summary>
        /// Depth-first search comparing Local case-insensitively; it returns the first match in
        /// pre-order, so a parent wins over its descendants, and null when nothing matches.
        /// </summary>
        private CHMNode GetNodeByFileName(CHMNodeList nodes, string fileName) {
            foreach (CHMNode node in nodes) {
                if (String.Compare(node.Local, fileName, true) == 0) {
                    return node;
                }
                if ((node.Nodes != null) && (node.Nodes.Count > 0)) {
                    CHMNode node2 = GetNodeByFileName(node.Nodes, fileName);
                    if (node2 != null) {
                        return node2;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// 保存文件
        /// </summary>
        /// <param name="filename"></param>
        public void Save(string filename) {
            // Writes the whole object as UTF-8 XML, indented with one tab per level.
            XmlSerializer ser = new XmlSerializer(typeof(CHMDocument));
            XmlTextWriter writer = new XmlTextWriter(filename, System.Text.Encoding.UTF8);

            writer.Indentation = 1;
            writer.IndentChar = '\t';
            writer.Formatting = System.Xml.Formatting.Indented;

            ser.Serialize(writer, this);

            // FileName and Modified change only after serialization has finished, so a save that
            // throws leaves them as they were.
            writer.Close();

            this.strFileName = filename;
            this.bolModified = false;
        }

        /// <summary>
        /// 读取文件 
        /// </summary>
        public static CHMDocument Load(string fileName) {
            // Builds a fresh instance from the XML; Modified stays false because it is never
            // serialized.
            XmlSerializer ser = new XmlSerializer(typeof(CHMDocument));
            using (FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read)) {
                return (CHMDocument)ser.Deserialize(stream);
            }
        }

        #endregion

        #region 编译
        /// <summary>
        /// 编译工程
        /// </summary>
        /// <param name="compilerExeFileName">编译器的完整文件名</param>
        /// <param name="deleteTempFile">编译完成后是否删除生成的临时文件</param>
        /// <returns>编译后的完整 CHM 文件名</returns>
        public string CompileProject(string compilerExeFileName, bool deleteTempFile) {
            // Clearing first means OutputText never shows output from an earlier run if this one
            // throws before the compiler starts.
            strOutputText = "";

            if (!File.Exists(compilerExeFileName)) {
                throw new FileNotFoundException(compilerExeFileName);
            }

            // All three paths come from WorkDirectory and Name, so WorkDirectory must be set
            // before compiling.
            string strHHPFileName = Path.Combine(WorkDirectory, strName + ".hhp");
            string strHHCFileName = Path.Combine(WorkDirectory, strName + ".hhc");
            string strCHMFileName = Path.Combine(WorkDirectory, strName + ".chm");

            // Deleting an existing .chm first lets the existence check at the end show whether
            // this run actually produced one.
            if (File.Exists(strCHMFileName)) {
                File.Delete(strCHMFileName);
                 //如果 CHM 文件已经存在则删除
            }

            string defaultTopic = null;
            // The fallback default topic is the first node in pre-order with a non-blank Local.
            CHMNodeList nodeList = GetAllNodes();
            //设置默认页面
            foreach (CHMNode node in nodeList) {
                if (HasContent(node.Local)) {
                    defaultTopic = node.Local;
                    break;
                }
            }

            //设置hhp文件的内容
            using (StreamWriter writer = new StreamWriter(strHHPFileName, false, System.Text.Encoding.GetEncoding(936))) {
                // The .hhp is written with code page 936; Compiled file and Contents file are
                // given as bare names, so the compiler looks for them beside the .hhp.
                writer.WriteLine("[OPTIONS]");
                writer.WriteLine("Compiled file=" + Path.GetFileName(strCHMFileName));
                writer.WriteLine("Contents file=" + Path.GetFileName(strHHCFileName));
                // DefaultTopic overrides the computed fallback whenever it is non-null.
                writer.WriteLine("Default topic=" + (DefaultTopic == null ? defaultTopic : DefaultTopic));
                writer.WriteLine("Default Window=main");
                writer.WriteLine("Display compile progress=yes");
                writer.WriteLine("Full-text search=" + (FullTextSearch ? "Yes" : "No"));
                writer.WriteLine("Binary TOC=" + (BinaryToc ? "Yes" : "No"));
                writer.WriteLine("Auto Index=" + (AutoIndex ? "Yes" : "No"));
                writer.WriteLine("Binary Index=" + (BinaryIndex ? "Yes" : "No"));
                writer.WriteLine("Title=" + Title);

                writer.WriteLine("[FILES]");

                // Merges every node page into myFiles without duplicates; Contains is an exact
                // comparison here, so the same path with different casing is added again.
                foreach (CHMNode node in nodeList) {
                    if (HasContent(node.Local)) {
                        if (!myFiles.Contains(node.Local)) {
                            myFiles.Add(node.Local);
                        }
                    }
                }

                // Writes the merged list, including extra files such as images gathered by
                // LoadWordHtml.
                foreach (string item in myFiles) {
                    writer.WriteLine(item);
                }

                writer.Close();
            }

            //获取hhc文件的相关信息
            XmlDocument xmlDoc = new XmlDocument();
            // A wrapper "hhc" element holds the generated tree; writing its InnerXml outputs only
            // the nested UL markup, without the wrapper tag.
            xmlDoc.AppendChild(xmlDoc.CreateElement("hhc"));
            ToHHCXMLElement(myNodes, xmlDoc.DocumentElement);

            using (StreamWriter writer = new StreamWriter(strHHCFileName, false, System.Text.Encoding.GetEncoding(936))) {
                // The .hhc uses the same code page as the .hhp and as LoadHHCXML's reader, so a
                // written file can be read back with the same decoding.
                writer.Write(xmlDoc.DocumentElement.InnerXml);
            }

            //执行编译
            System.Diagnostics.ProcessStartInfo psif = new System.Diagnostics.ProcessStartInfo(compilerExeFileName, "\"" + strHHPFileName + "\"");
            // The .hhp path is quoted so that a work directory containing spaces reaches the
            // compiler as a single argument.
            psif.UseShellExecute = false;
            psif.CreateNoWindow = true;
            psif.RedirectStandardOutput = true;
            psif.WindowStyle = System.Diagnostics.ProcessWindowStyle.Minimized;

            System.Diagnostics.Process proc = System.Diagnostics.Process.Start(psif);

            // The priority is lowered only after the process has started, so the compiler begins
            // at normal priority.
            proc.PriorityClass = System.Diagnostics.ProcessPriorityClass.BelowNormal;

            // ReadToEnd returns only when the compiler closes its output, so in practice this call
            // waits for compilation to finish before temporary files are deleted.
            strOutputText = proc.StandardOutput.ReadToEnd();

            // The .hhp and .hhc are removed only on request; leaving them lets the project be
            // compiled again by hand.
            if (deleteTempFile) {
                File.Delete(strHHPFileName);
                File.Delete(strHHCFileName);
            }

            // A null result means the compiler did not produce the .chm; OutputText holds its
            // messages.
            if (File.Exists(strCHMFileName))
                return strCHMFileName;

            return null;
        }
        #endregion

        #region XML 操作
        /// <summary>
        /// Appends &lt;param name=... value=...&gt;, the name/value form that LoadHHCXML reads back
        /// from the Name, Local and ImageNumber params.
        /// </summary>
        private void AddParamElement(XmlElement element, string strName, string strValue) {
            XmlElement newElement = element.OwnerDocument.CreateElement("param");
            newElement.SetAttribute("name", strName);
            newElement.SetAttribute("value", strValue);
            element.AppendChild(newElement);
        }

        #endregion

        #region 载入资源
        /// <summary>
        ///  //HHP项目文件
        /// </summary>
        public void LoadHHP(string fileName) {
            // Tracks the section from the most recent [..] line; lines before the first header are
            // ignored.
            string currentHeading = null;

            // Loading replaces the whole document: nodes, files, default topic and title are reset
            // before parsing.
            myNodes.Clear();
            myFiles.Clear();

            strDefaultTopic = "";
            strTitle = "Help";

            # region 读取内容
            // Decodes with code page 936 unless the file starts with a byte order mark, which the
            // final argument tells the reader to honour.
            using (StreamReader reader = new StreamReader(fileName, System.Text.Encoding.GetEncoding(936), true)) {
                string line = reader.ReadLine();//一行一行读取

                while (line != null) {
                    line = line.Trim();

                    //当某行 以[ 开始，以 ] 结束 赋值给currentheading
                    if (line.StartsWith("[") && line.EndsWith("]")) {
                        // Strips the brackets and surrounding spaces, so "[ FILES ]" becomes
                        // "FILES"; section names are compared case-sensitively.
                        currentHeading = line.Substring(1, line.Length - 2).Trim();
                    }
                    else if (currentHeading == "FILES") {
                        if (line.Length > 0) {
                            myFiles.Add(line);
                        }
                    }
                    else if (currentHeading == "OPTIONS") {
                        int delimPos = line.IndexOf("=");

                        // Lines without "=", or where it is the first character, are skipped;
                        // names are matched exactly, so "title=" is ignored.
                        if (delimPos > 0) {
                            string name = line.Substring(0, delimPos).Trim();
                            string val = line.Substring(delimPos + 1).Trim();

                            switch (name) {
                                case "Title": {
                                        strTitle = val;
                                        break;
                                    }
                                case "Default topic": {
                                        strDefaultTopic = val;
                                        break;
                                    }
                                case "Contents file": {

                                        string fullPath = val;

                                        // A relative contents file is resolved against the .hhp's
                                        // own directory, not the current directory.
                                        if (!Path.IsPathRooted(fullPath)) {
                                            string dir = Path.GetDirectoryName(fileName);
                                            fullPath = Path.Combine(dir, fullPath);
                                        }

                                        // LoadHHCXML also sets FileName, WorkDirectory and Name
                                        // from the .hhc path; the assignments at the end of this
                                        // method then restore them to the .hhp's values.
                                        LoadHHCXML(fullPath);//加载目录文件

                                        break;
                                    }
                            }
                        }
                    }

                    line = reader.ReadLine();
                }
                reader.Close();

                #endregion
            }

            // These run after the whole file is read, so the document ends up pointing at the .hhp
            // even when the contents file lives elsewhere.
            strFileName = fileName;
            strWorkDirectory = Path.GetDirectoryName(strFileName);
            strName = Path.GetFileNameWithoutExtension(strFileName);
        }

        /// <summary>
        /// Reads an .hhc as XML, replacing the node tree but leaving the file list and the other
        /// settings as they are.
        /// </summary>
        public void LoadHHCXML(string strFileName) {
            string text = null;
            using (StreamReader sr = new StreamReader(strFileName, System.Text.Encoding.GetEncoding(936))) {
                text = sr.ReadToEnd();
                sr.Close();
            }

            XmlDocument doc = new XmlDocument();
            // With no resolver, external DTDs and entities are not fetched, though the text must
            // still parse as well-formed XML.
            doc.XmlResolver = null;
            doc.LoadXml(text);

            myNodes.Clear();

            this.strFileName = strFileName;
            this.strWorkDirectory = Path.GetDirectoryName(strFileName);
            this.strName = Path.GetFileNameWithoutExtension(strFileName);

            LoadHHCXML(doc.DocumentElement, myNodes);
        }

        /// <summary>
        /// A UL is attached as children of the closest LI before it at the same level; a UL with no
        /// preceding LI is skipped along with everything inside it.
        /// </summary>
        private void LoadHHCXML(XmlElement RootElement, CHMNodeList list) {
            CHMNode node = null;

            foreach (XmlNode xnode in RootElement.ChildNodes) {
                // Tag names are matched case-insensitively, so both "LI" and "li" are accepted.
                if (string.Compare(xnode.Name, "li", true) == 0) {
                    CHMNode newItem = new CHMNode();

                    foreach (XmlNode childNode in xnode.ChildNodes) {
                        // Params are looked for two levels below the LI (LI > OBJECT > param);
                        // attribute names such as "Name" must match case exactly.
                        foreach (XmlNode node2 in childNode.ChildNodes) {
                            if (string.Compare(node2.Name, "param", true) == 0) {
                                XmlElement el = (XmlElement)node2;

                                if (el.GetAttribute("name") == "Name") newItem.Name = el.GetAttribute("value");
                                else if (el.GetAttribute("name") == "Local") newItem.Local = el.GetAttribute("value");
                                else if (el.GetAttribute("name") == "ImageNumber") newItem.ImageNumber = el.GetAttribute("value");
                            }
                        }
                    }
                    list.Add(newItem);
                    node = newItem;
                }
                else if (string.Compare(xnode.Name, "ul", true) == 0) {
                    if (node != null)
                        LoadHHCXML((XmlElement)xnode, node.Nodes);
                }
            }

        }

        /// <summary>
        /// Does nothing for a null or empty list, so nodes without children never produce an empty
        /// UL.
        /// </summary>
        private void ToHHCXMLElement(CHMNodeList nodes, XmlElement RootElement) {
            //节点数必须大于0
            if (nodes == null || nodes.Count == 0) return;

            XmlDocument doc = RootElement.OwnerDocument;

            // Each call adds one UL under RootElement holding an LI per node, which is the layout
            // LoadHHCXML expects.
            XmlElement ulelement = doc.CreateElement("UL");
            RootElement.AppendChild(ulelement);

            foreach (CHMNode node in nodes) {
                XmlElement liElement = doc.CreateElement("LI");//新建子节点
                ulelement.AppendChild(liElement);

                XmlElement objectElement = doc.CreateElement("OBJECT");
                liElement.AppendChild(objectElement);

                objectElement.SetAttribute("type", "text/sitemap");//设置节点属性
                AddParamElement(objectElement, "Name", node.Name);

                if (HasContent(node.Local)) {
                    // Backslashes become forward slashes, so "img\a.htm" is written as
                    // "img/a.htm".
                    AddParamElement(objectElement, "Local", node.Local.Replace('\\', '/'));
                }

                if (HasContent(node.ImageNumber)) {
                    AddParamElement(objectElement, "ImageNumber", node.ImageNumber);
                }

                if (node.Nodes.Count > 0) {
                    // A child list goes into the same UL right after the parent's LI, which is
                    // where LoadHHCXML looks for it.
                    ToHHCXMLElement(node.Nodes, ulelement);
                }
            }
        }
        #endregion

        #region 创建Word帮助文档

        /// <summary>
        /// 载入 Word 导出的带有样式表的 HTML 文件
        /// </summary>
        /// <param name="fileName"></param>
        public void LoadWordHtml(string fileName) {
            // Rebuilds the tree and file list from scratch, writing one HTML page per heading that
            // has body text.
            myNodes.Clear();
            myFiles.Clear();

            string strDir = Path.GetDirectoryName(fileName);
            string filetext = null;
            Encoding encoding = Encoding.Default;

            // The encoding detected from a byte order mark is kept and reused for every page
            // written, so pages match the source.
            using (StreamReader reader = new StreamReader(fileName, encoding, true)) {
                encoding = reader.CurrentEncoding;
                filetext = reader.ReadToEnd();
            }

            // Everything before "<body" is treated as the head, which later starts each generated
            // page.
            int pos1 = filetext.IndexOf("<body");

            string header = filetext.Substring(0, pos1);//获取body之前的头部
            string myheader = header;
            string myfooter = null;

            pos1 = header.IndexOf("<title>");
            if (pos1 > 0) {
                // The head is split around <title> so each page can receive its own title between
                // myheader and myfooter.
                myheader = header.Substring(0, pos1);

                int pos2 = header.IndexOf("</title>");
                // Eight is the length of "</title>".
                myfooter = header.Substring(pos2 + 8);

                // Seven is the length of "<title>".
                strTitle = header.Substring(pos1 + 7, pos2 - pos1 - 7);
            }
            else {
                strTitle = Path.GetFileNameWithoutExtension(fileName);
            }
            
            // The body starts after the ">" of its tag, which ends the head.
            pos1 = filetext.IndexOf(">", header.Length);
            string content = filetext.Substring(pos1 + 1);


            //剪切所有html头部 和脚部 html产生  选择出body
            pos1 = content.LastIndexOf("</body>");
            // Drops the closing body tag and everything after it.
            content = content.Substring(0, pos1);

            //内容开始的div匹配开始
            pos1 = content.IndexOf("<div");
            // If the body has a div, only the content between the first div's opening tag and the
            // last "</div>" is kept.
            if (pos1 >= 0) {
                pos1 = content.IndexOf(">", pos1 + 1);
                content = content.Substring(pos1 + 1);

                //在body里面的lastIndexof是</div>标记
                pos1 = content.LastIndexOf("</div>");
                content = content.Substring(0, pos1);
            }

            //找到了第一个<h节点 绝对值
            pos1 = content.IndexOf("<h");
            // Text before the first "<h" is discarded; with no heading at all there are no nodes
            // and no pages.
            if (pos1 >= 0) {
                content = content.Substring(pos1);//从第一个h节点开始截取
            }
            else {
                content = "";//没有h节点
            }

            content = content.Trim();

            // i is the tree depth given to the previous heading and j that heading's HTML level;
            // together they keep the tree from skipping depths.
            int i = 1;//当前文档层次
            int j = 1;//上一文档的层次

            while (content.Length > 0) {
                // Reads the character after "<h" as the heading level, so "<h2>" gives 2.
                string strLevel = content.Substring(2, 1);//获取标题级别
                int LevelInt = Convert.ToInt32(strLevel);

                // A heading at the same HTML level as the one before keeps its depth, and one
                // deeper than i+1 is pulled up: h1, h3, h3 gives depths 1, 2, 2.
                int level = LevelInt;
                //如果上级和当前目录深度相同则 设置当前深度为参考值的深度
                if (j == LevelInt) {
                    level = i;
                }
                else if (level > i + 1) {
                    level = i + 1;
                }

                j = LevelInt;
                i = level;

                int pos2 = content.IndexOf(">");//  >

                // The heading text ends at the matching close tag for the same level, such as
                // "</h2>".
                int pos3 = content.IndexOf("</h" + LevelInt + ">");

                string title = content.Substring(pos2 + 1, pos3 -pos2 -1);//开始生成title

                //判断title节点内是否有a elements 标签 是则删除
                int test;

                // Removes every tag from the heading text, so "<a name=x>Intro</a>" becomes
                // "Intro".
                while(title.IndexOf("<")>=0) {
                    test = title.IndexOf("<");
                    int test2 = title.IndexOf(">", test);//匹配>
                    title = title.Remove(test, test2 - test + 1);
                }

                // Five is the length of the close tag, such as "</h2>"; the text after it begins
                // this heading's body.
                content = content.Substring(pos3 + 5);//保存内容

                pos1 = content.IndexOf("<h");//寻找开始<h节点的区域范围

                // With no further heading, the rest of the content belongs to this node.
                if (pos1 == -1) {
                    pos1 = content.Length;
                }

                string node_content = content.Substring(0, pos1);

                CHMNode node = null;

                // A depth-1 heading, or the first heading of all, becomes a new root node.
                if (Nodes.Count == 0 || level == 1) {
                    node = new CHMNode();
                    Nodes.Add(node);
                }
                else {
                    //使用CHMNode LastNode属性获取对象引用
                    CHMNode lastNode = Nodes.LastNode;

                    //如果这个节点还有子节点，或者这个级别是lastNode 的父级别
                    //获取 lastNode 的 Parent 或者 Nodes.LastNode
                    //但是 lastNode 的级别必须小于 level
                    while (true) {

                        // Walks down the chain of last children from the last root, stopping at a
                        // node without children or at one whose Level is one less than the new
                        // depth; the new node becomes its child.
                        if (lastNode.Nodes.Count == 0) break;//当上层节点======

                        if (lastNode.Level == (level-1) ) break;//当上层节点======
                        lastNode = lastNode.Nodes.LastNode;
                    }

                    node = new CHMNode();
                    lastNode.Nodes.Add(node);
                }

                node.Name = title;

                node_content = node_content.Trim();

                //生成文本值末尾文件名
                if (node_content.Length > 0) {

                    //链式的获取文件
                    string strFile = "";
                    // Builds the page name from root to leaf, using the node's Index or, at the
                    // top, its position in Nodes: a top-level position of 1 and a child Index of 0
                    // give "File1-0.html".
                    CHMNode currentNode = node;

                    while (null != currentNode) {
                        int currentIndex = currentNode.Index;
                        if (currentNode.Parent == null) currentIndex = Nodes.IndexOf(currentNode);

                        if (strFile.Length > 0) strFile = currentIndex + "-" + strFile;
                        else strFile = "" + currentIndex;

                        currentNode = currentNode.Parent;
                    }

                    // Headings with no body text get no file and no Local, so they appear in the
                    // table of contents without a page.
                    strFile = "File" + strFile + ".html";

                    node.Local = strFile;
                    myFiles.Add(strFile);

                    // Pages are written beside the source file; the node and the file list keep
                    // only the bare name.
                    strFile = Path.Combine(strDir, strFile);


                    // If the source had a title, the page gets the source head with this heading
                    // as its title; otherwise the head is copied unchanged.
                    using (StreamWriter writer = new StreamWriter(strFile, false, encoding)) {
                        //用html文件的css
                        if (myfooter != null) {
                            
                            writer.Write(myheader);
                            writer.Write("<title>" + title + "</title>");
                            writer.Write(myfooter);
                        }
                        else {
                            writer.Write(header);
                        }

                        // Each page gets its own body tag with fixed margin, padding and font
                        // styling.
                        writer.WriteLine("<body style=' margin: 0px 0px 0px 0px; padding: 0px 0px 0px 0px;font-family: Verdana, Arial, Helvetica, sans-serif;' >");

                        string header_html = HelpHeaderHtml;
                        
                        if (header_html != null) {
                           header_html = header_html.Replace("@Title", title);
                            writer.WriteLine(header_html);
                        }


                        writer.WriteLine(node_content);

                        // The footer is written with WriteLine even when it is null, which
                        // produces just an empty line.
                        writer.WriteLine(this.HelpFooterHtml);

                        writer.WriteLine("</body>");
                        writer.WriteLine("</html>");
                    }
                }

                // Reaching the end of the content stops the loop; otherwise the next pass begins
                // at the following "<h".
                if (pos1 == content.Length) break;//处理完毕
                content = content.Substring(pos1);
            }

            //将附属文件加入文件列表
            string filesDir = Path.ChangeExtension(fileName, "files");

            // The folder beside the source with the extension changed to "files" is added to the
            // file list: "doc.htm" leads to "doc.files".
            if (Directory.Exists(filesDir)) {
                string _path = Path.GetFileName(filesDir);

                foreach (string file in Directory.GetFiles(filesDir)) {
                    string fileName2 = Path.GetFileName(file);
                    // Entries are relative to the source directory, such as
                    // "doc.files\image001.png", so they resolve against WorkDirectory when
                    // compiled.
                    fileName2 = Path.Combine(_path, fileName2);

                    myFiles.Add(fileName2);
                }
            }
            // The document now points at the Word HTML file, so Name and compilation output follow
            // its name and folder.
            strFileName = fileName;
            strWorkDirectory = Path.GetDirectoryName(strFileName);
            strName = Path.GetFileNameWithoutExtension(strFileName);
        }
        #endregion
    }
}
