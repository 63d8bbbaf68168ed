/*
 * Loads rows from a workbook, a CSV file, an .mdb database or a DB2 query into a remote system,
 * turning each row into XML requests that a mapping workbook describes. ProcessOfflineLoad drives
 * a run: it checks file names, reads the mapping sheets into lstMappingData through
 * ValidateMappingContent, reads data in batches into lstDataEntries through ValidateDataContent,
 * and hands each batch to SystemLinkUpdate. SystemLinkUpdate logs in over HTTP, and for every row
 * and mapping it picks an action, builds a request with SystemLinkRequest, RecordList and
 * GetDataFromMapField, posts it and records the outcome; it then writes results back, stores audit
 * rows and logs out. The builders pass their output through strXmlDoc, which each one overwrites
 * and PostXML sends. strProcessingType is set from the data file's extension and decides how data
 * is read and how mapping columns are found. Four DEBUG_FILE logs trace every step and stay silent
 * until ResetDebugFiles gives them names.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;
using IBM.Data.DB2.iSeries;

namespace SystemLink_Offline_Load
{
    public class Form1 : Form
    {
        /// <summary>
        /// Day stamp in dd_MM_yyyy form, set once per form instance; ResetDebugFiles puts it at the
        /// front of every debug file name.
        /// </summary>
        string strDateNow;
        /// <summary>
        /// The four run logs. Until ResetDebugFiles replaces them they are default-constructed with
        /// empty NAME and PATH, so every WRITE call on them does nothing.
        /// </summary>
        DEBUG_FILE dfXMLFull; DEBUG_FILE dfXMLErrors; DEBUG_FILE dfInternalDetail; DEBUG_FILE dfSuccessFailure;
        /// <summary>
        /// lstMappingData holds one entry per mapping sheet, in workbook order. lstDataEntries
        /// holds one entry per data table or sheet and is rebuilt for each batch, so
        /// SystemLinkUpdate only sees the current batch.
        /// </summary>
        List<MAPPING_DATA> lstMappingData; List<DATA_ENTRY> lstDataEntries;
        /// <summary>
        /// lstInternalErrors collects every -E- and -W- message that showSystemMessage records, and
        /// is shown in the grid when a run ends. lstUpdateRows holds the raw rows of a mapping
        /// sheet named UPDATE.
        /// </summary>
        List<VALIDATION_STATUS> lstInternalErrors; List<string> lstUpdateRows;
        /// <summary>
        /// lstAudits queues audit inserts until InsertAuditsIntoXA writes them. Once bStopOverWrite
        /// is set, StoreAuditForXA stops replacing earlier audits that share a key, so a stored
        /// failure is kept.
        /// </summary>
        List<AUDIT> lstAudits; bool bStopOverWrite;
        //---------------------------------
        private class VALIDATION_STATUS
        {
            /// <summary>
            /// Row number and message of one validation problem; gvSummary binds to a list of these
            /// and sizes column 0 (ROW) and column 1 (MESSAGE). Mapping and data validation put the
            /// sheet or entry number here, and showSystemMessage puts a running count.
            /// </summary>
            public int ROW { get; set; }
            public string MESSAGE { get; set; }

            public VALIDATION_STATUS(int ROW, string MESSAGE)
            {
                this.ROW = ROW; this.MESSAGE = MESSAGE;
            }

            public VALIDATION_STATUS() { }
        }
        private class MAPPING_FIELD
        {
            /// <summary>
            /// One field row of a mapping sheet, from the fifth row on. COLUMN says where the value
            /// comes from, ATTRIBUTE is the property path sent in the XML, TYPE selects N or D
            /// conversion, KEY Y puts the value under Key, and FIELD is the DB2 column name that
            /// the custom actions compare against.
            /// </summary>
            public string COLUMN { get; set; }
            public string ATTRIBUTE { get; set; }
            public string TYPE { get; set; }
            public string KEY { get; set; }
            public string FIELD { get; set; }
            public int SIZE { get; set; }
            public int DECIMAL_PLACES { get; set; }

            public MAPPING_FIELD()
            {
                // -1 means no length limit and no decimal formatting; GetDataFromMapField checks
                // for exactly -1 before it applies either rule.
                SIZE = -1; DECIMAL_PLACES = -1;
            }
        }
        private class MAPPING_DATA
        {
            /// <summary>
            /// Index of the sheet among all tables returned from the workbook, the UPDATE sheet
            /// included, so the values can have gaps.
            /// </summary>
            public int ORDER { get; set; }
            //--
            public string ACTION { get; set; }
            /// <summary>
            /// ACTION is the action read from the sheet. XML_ACTION is the element name actually
            /// sent for the current row: SystemLinkUpdate copies ACTION into it, or ActionInMapping
            /// chooses it for custom and flag mappings.
            /// </summary>
            public string XML_ACTION { get; set; }
            //--
            public string DOMAIN { get; set; }
            /// <summary>
            /// Last dot-separated part of DOMAIN, used in the request's name attribute; "a.b.Item"
            /// gives "Item".
            /// </summary>
            public string DOMAIN_BIT { get; set; }
            //--
            public string TEMPLATE { get; set; }
            //--
            public MAPPING_FIELD[] FIELDS { get; set; }
            //--
            public string[] ROWS { get; set; }
            //--
            public string CONDITION { get; set; }
            //--
            public string SQL { get; set; }
            /// <summary>
            /// Column specs whose values, resolved per row, fill the placeholders of SQL in order
            /// when ProcessSheetCondition evaluates CONDITION.
            /// </summary>
            public string[] SOURCE_FIELDS { get; set; }
            /// <summary>
            /// When true, a create that the server rejects is retried at once as an update of the
            /// same row; ValidateAction sets it from an optional true or false cell.
            /// </summary>
            public bool CREATE_FAIL_UPDATE { get; set; }
            //--
            public string[] RESULT { get; set; }
            /// <summary>
            /// RESULT and ERROR gain one entry per transaction attempt. Successes add a single
            /// space to ERROR, so both arrays keep the same length.
            /// </summary>
            public string[] ERROR { get; set; }
            /// <summary>
            /// Empty arrays rather than null, so the ToList calls in SystemLinkUpdate and
            /// SystemLinkError work on a mapping that has never been run.
            /// </summary>
            public MAPPING_DATA()
            {
                FIELDS = new MAPPING_FIELD[0]; ROWS = new string[0]; SOURCE_FIELDS = new string[0];
                CREATE_FAIL_UPDATE = true; RESULT = new string[0]; ERROR = new string[0];
            }
            /// <summary>
            /// Copies every member except ORDER by reference. The arrays are shared with the
            /// source, but callers replace arrays and do not edit them in place, so the two objects
            /// stay independent in practice.
            /// </summary>
            public MAPPING_DATA(MAPPING_DATA MappingData)
            {
                ACTION = MappingData.ACTION; XML_ACTION = MappingData.XML_ACTION;
                DOMAIN = MappingData.DOMAIN; DOMAIN_BIT = MappingData.DOMAIN_BIT;
                TEMPLATE = MappingData.TEMPLATE;
                FIELDS = MappingData.FIELDS; ROWS = MappingData.ROWS;
                CONDITION = MappingData.CONDITION;
                SQL = MappingData.SQL; SOURCE_FIELDS = MappingData.SOURCE_FIELDS;
                CREATE_FAIL_UPDATE = MappingData.CREATE_FAIL_UPDATE;
                RESULT = MappingData.RESULT; ERROR = MappingData.ERROR;
            }
        }
        private class DATA_ENTRY
        {
            /// <summary>
            /// One table of input. HEADER_ROW and every DATA value are cells joined with "|", and
            /// GetDataFromMapField splits them again by position, so a cell that contains "|"
            /// shifts the columns after it.
            /// </summary>
            public string TABLE_NAME { get; set; }
            public string HEADER_ROW { get; set; }
            public DATA_ROW[] DATA_ROWS { get; set; }
            public DATA_ENTRY()
            {
                TABLE_NAME = ""; HEADER_ROW = ""; DATA_ROWS = new DATA_ROW[0];
            }
        }
        private class DATA_ROW
        {
            /// <summary>
            /// MAPPINGS are assigned after validation and list the mappings run against this row,
            /// in order. DATA is cleared to "" for blank rows and for rows that already succeeded,
            /// and that marks them to be skipped.
            /// </summary>
            public MAPPING_DATA[] MAPPINGS { get; set; }
            public string DATA { get; set; }
            public string ROW_ERROR { get; set; }
            public string ROW_RESULT { get; set; }
            public DATA_ROW()
            {
                MAPPINGS = new MAPPING_DATA[0]; DATA = ""; ROW_ERROR = "";
                // A row starts as WorkInProgress. SystemLinkUpdate runs a row's mappings only
                // while the result is still WorkInProgress or Succeeded.
                ROW_RESULT = DataResult.WIP;
            }
            public DATA_ROW(string DataRow)
            {
                MAPPINGS = new MAPPING_DATA[0]; DATA = DataRow; ROW_ERROR = "";
                ROW_RESULT = DataResult.WIP;
            }
        }
        private class SQLStatement
        {
            /// <summary>
            /// One statement from the UPDATE sheet, with the values for its @ placeholders already
            /// resolved for the current row.
            /// </summary>
            public string SQL { get; set; }
            public string[] SOURCE_FIELDS { get; set; }
            public SQLStatement(string SQL, string[] SOURCE_FIELDS)
            {
                this.SQL = SQL; this.SOURCE_FIELDS = SOURCE_FIELDS;
            }
            public SQLStatement() { SOURCE_FIELDS = new string[0]; }
        }
        private class PROGRAM_PROGRESS
        {
            /// <summary>
            /// Per-session and per-row flags for SystemLinkUpdate. LOGIN and LOGOUT cover the
            /// session; the other flags are reset for each row.
            /// </summary>
            public bool LOGIN { get; set; }
            public int CURRENT_ROW { get; set; }
            public bool TRANSACTION_SUCCESS { get; set; }
            public bool SKIP_MAPPINGS { get; set; }
            public bool ROW_SUCCESS { get; set; }
            public bool LOGOUT { get; set; }

            public PROGRAM_PROGRESS()
            {
                LOGIN = false; CURRENT_ROW = 0; TRANSACTION_SUCCESS = true;
                SKIP_MAPPINGS = false; ROW_SUCCESS = false; LOGOUT = false;
            }
            /// <summary>
            /// Clears only the per-row flags. LOGIN and LOGOUT span the whole batch session.
            /// </summary>
            public void RESET_FOR_ROW()
            {
                TRANSACTION_SUCCESS = true; SKIP_MAPPINGS = false; ROW_SUCCESS = false;
            }
        }
        //---------------------------------
        private class DEBUG_FILE
        {
            /// <summary>
            /// Time of the previous write; each appended line shows the time elapsed since then.
            /// </summary>
            private DateTime LAST { get; set; }
            //--
            public string NAME { get; set; }
            public string PATH { get; set; }
            //--
            public DEBUG_FILE(string NAME, string PATH)
            {
                LAST = DateTime.Now;
                this.NAME = NAME; this.PATH = PATH;
                // Truncates any existing file of the same name, so each ResetDebugFiles call
                // starts the logs afresh.
                RESET();
            }
            public DEBUG_FILE()
            {
                NAME = ""; PATH = "";
            }

            public void RESET()
            {
                // Rewrites the file so it holds a single empty line.
                WRITE(false, "");
            }
            public void WRITE(bool bAppend, string strText)
            {
                // A file without a name or path makes every call do nothing, which keeps logging
                // silent before ResetDebugFiles runs.
                if (NAME != "" && PATH != "")
                {
                    DateTime NOW = DateTime.Now;
                    //--
                    if (bAppend)
                    {
                        // In append mode, a missing file is created and given its own full path as
                        // the first line in place of strText; later calls append normally.
                        if (!File.Exists(PATH + NAME + ".txt"))
                        {
                            using (StreamWriter sw = File.CreateText(PATH + NAME + ".txt"))
                            {
                                sw.WriteLine(PATH + NAME + ".txt");
                                sw.Close();
                            }
                        }
                        else
                        {
                            using (StreamWriter sw = File.AppendText(PATH + NAME + ".txt"))
                            {
                                // Line format is a 12-hour clock time, the time elapsed since the
                                // previous write as minutes, seconds and microseconds in brackets,
                                // then the text; a write 1.5 s after the last shows
                                // [00:01:500000].
                                sw.WriteLine(NOW.ToString("hh:mm:ss") + " [" + (NOW - LAST).ToString("mm':'ss':'ffffff") + "] " + strText);
                                sw.Close();
                            }
                        }
                    }
                    else
                    {
                        // Non-append mode replaces the whole file with strText alone.
                        using (StreamWriter sw = File.CreateText(PATH + NAME + ".txt"))
                        {
                            sw.WriteLine(strText);
                            sw.Close();
                        }
                    }
                    // LAST moves on after every write, so the elapsed time is always measured from
                    // the line before.
                    LAST = NOW;
                }
            }
        }
        /// <summary>
        /// Result words written into the result column and compared when deciding what to run.
        /// ValidateDataContent compares Succeeded without regard to case, so rows marked that way
        /// are skipped on a rerun.
        /// </summary>
        private class DataResult
        {
            public DataResult() { }
            public static string NULL = "null";
            public static string WIP = "WorkInProgress";
            public static string SUCCEEDED = "Succeeded";
            public static string FAILED = "Failed";
        }
        /// <summary>
        /// Action names double as XML element names in SystemLinkRequest, so Create, Update and
        /// Delete must keep this casing. None means no request is built for the mapping.
        /// </summary>
        private class Action
        {
            public Action() { }
            public static string NONE = "None";
            public static string CUSTOM = "Custom";
            public static string CREATE = "Create";
            public static string UPDATE = "Update";
            public static string DELETE = "Delete";
        }
        /// <summary>
        /// Values for strProcessingType; the value decides which reader fetches data and how
        /// GetDataFromMapField finds a mapping column.
        /// </summary>
        private class Processing
        {
            public Processing() { }
            public static string EXCEL = "Excel";
            public static string CSV = "csv";
            public static string MSDATABASE = "MSDatabase";
            public static string DATASOURCE = "Datasource";

        }
        private class AUDIT
        {
            public string COMMAND;
            public string KEYS, LOGDTE, LOGTME, LOGUSR, LOGPRC, LOGPID, LOGRES, LOGTXT;

            public AUDIT(string COMMAND, string KEYS, string LOGDTE, string LOGTME, string LOGUSR, string LOGPRC, string LOGPID, string LOGRES, string LOGTXT)
            {
                this.COMMAND = COMMAND; this.KEYS = KEYS; this.LOGDTE = LOGDTE; this.LOGTME = LOGTME;
                this.LOGUSR = LOGUSR; this.LOGPRC = LOGPRC; this.LOGPID = LOGPID; this.LOGRES = LOGRES;
                this.LOGTXT = LOGTXT;
            }
            public AUDIT() { }
        }
        /// <summary>
        /// Message texts. The leading -E-, -W-, -I- or -L- tag decides in showSystemMessage whether
        /// a message is recorded as a problem or shown on the label, and in what colour.
        /// </summary>
        private class AppMessage
        {
            public AppMessage() { }
            public static string EM0001 = "-E- No table was returned from {0}";
            public static string EM0002 = "-E- Failed to fetch CSV data: {0}";
            public static string EM0003 = "-E- Failed to login into XA";
            public static string EM0004 = "-E- Failed to insert Audit data into XA: {0}";
            public static string EM0005 = "-E- Failed to fetch Datasource from XA: {0}";
            public static string EM0006 = "-E- Failed to fetch Data from XA: {0}";
            public static string EM0007 = "-E- Failed on set cell {0} into file: {1}";
            public static string EM0008 = "-E- Failed to retrieve MS Database: {0}";
            public static string EM0009 = "-E- Failed to update MS Database: {0}";
            public static string EM0010 = "-E- Failed to retrieve Excel Sheet: {0}";
            public static string EM0011 = "-E- File name not valid: File name has to end with \".xls\" or \".xlsx\".";
            public static string EM0012 = "-E- File name not valid: File name has to end with \".xls\", \".xlsx\" or \".mdb\".";
            public static string EM0013 = "-E- Mapping Sheet: Invalid domain format - not enough columns";
            public static string EM0014 = "-E- Mapping Sheet: Invalid action format - not enough columns";
            public static string EM0015 = "-E- Mapping Sheet: Invalid action - Must be create, update or delete";
            public static string EM0016 = "-E- Mapping Sheet: Invalid record format - not enough columns";
            public static string EM0017 = "-E- Data Sheet: Invalid record format - Size is not a number";
            public static string EM0018 = "-E- Custom action requires \"Field\" column";
            public static string EM0019 = "-E- Data Sheet: Invalid record format - too many columns";
            public static string EM0020 = "-E- Data Sheet: Invalid record format - not enough columns";
            public static string EM0021 = "-E- Mapping Sheet: File did not pass validation checks.";
            public static string EM0022 = "-E- Mapping Sheet: Unexpected Error Encountered: {0}";
            public static string EM0023 = "-E- Data Sheet: File did not pass validation checks.";
            public static string EM0024 = "-E- Data Sheet: Mapping sheet count does not match Data sheet count";
            public static string EM0025 = "-E- Data Sheet: Unexpected Error Encountered: {0}";
            public static string EM0026 = "-W- Fetch Data From Mapping: Unexpected Error Encountered: {0}";
            public static string EM0027 = "-E- Delete Mapping Build: Unexpected Error Encountered: {0}";
            public static string EM0028 = "-E- Custom Action: Unexpected Error Encountered: {0}";
            public static string EM0029 = "-E- Mapping Sheet Condition: Unexpected Error: {0}";
            public static string EM0030 = "-E- Error logging on to environment {0}";
            public static string EM0031 = "-W- Encountered error during updating on row {0} : {1}";
            public static string EM0032 = "-W- Encountered error during deleting on row {0} : {1}";
            public static string EM0033 = "-W- Encountered error during create on row {0} : {1}";
            public static string EM0034 = "-W- Encountered error whilst logging out";
            public static string EM0035 = "-I- Upload Complete";
            public static string EM0036 = "-I- Please select a Mapping Data Sheet";
            public static string EM0037 = "-I- Please select a Data Sheet";
            public static string EM0038 = "-W- {0} has exceeded size limit.";
            public static string EM0039 = "-I- Upload Completed with Errors";
            public static string EM0040 = "-W- Sheet Process Condition Failed";
            public static string EM0041 = "-W- Sheet Process Condition: No value returned";
            public static string EM0042 = "-L- Building Queries...";
            public static string EM0043 = "-L- Logging In...";
            public static string EM0044 = "-L- Processing Row {0}...";
            public static string EM0045 = "-L- Logging Out...";
            public static string EM0046 = "-L- Validating Items...";
            public static string EM0047 = "Error. Please check the audit report";
        }

        /// <summary>
        /// Window title with the version, set in Form1_Load and used as the caption of message
        /// boxes.
        /// </summary>
        string strAppTitle = "";
        /// <summary>
        /// Credentials used for every DB2 connection and for the login request; they come from the
        /// command line or from btnLogin_Click.
        /// </summary>
        string strUsername = "";
        string strPassword = "";
        /// <summary>
        /// Handle returned by the login response. Every request and the logout carry it, and it
        /// stays null when login fails.
        /// </summary>
        string strSessionHandle = null;
        /// <summary>
        /// The last XML document built by SystemLinkLogin, SystemLinkRequest or SystemLinkLogout.
        /// Each builder overwrites it and PostXML sends it, so a build must come right before each
        /// post.
        /// </summary>
        string strXmlDoc = "";
        /// <summary>
        /// Last message passed to showSystemMessage, of any tag. A command-line run shows it in a
        /// message box before it exits.
        /// </summary>
        string strErrorMessage = "";
        /// <summary>
        /// Decides how data is read. It starts as Excel and is changed by the radio buttons, the
        /// command-line arguments and ValidateDataFileName.
        /// </summary>
        string strProcessingType = Processing.EXCEL;
        string DBConnectionExists = "";
        /// <summary>
        /// Result set of the Get methods, replaced on every call; callers keep the reference they
        /// were returned.
        /// </summary>
        DataSet _dataTables = new DataSet();
        /// <summary>
        /// Whichever OLE DB connection the current read or write uses. It points at
        /// oleMappingDbConnection or oleDataDbConnection, or at a database connection while that is
        /// open.
        /// </summary>
        OleDbConnection oleDbConnection = null;
        OleDbConnection oleMappingDbConnection = null;
        OleDbConnection oleDataDbConnection = null;
        /// <summary>
        /// Culture captured at construction; GetDataFromMapField parses N values with it.
        /// </summary>
        CultureInfo currentCulture = Thread.CurrentThread.CurrentCulture;
        /// <summary>
        /// Number of sheets in the data file, -1 until the first limited read sets it. The CSV
        /// reader sets it to 1.
        /// </summary>
        int iMaxTables = -1;
        /// <summary>
        /// Row count of the current data table, -1 until the first COUNT query runs. It bounds the
        /// batch loop in ProcessOfflineLoad.
        /// </summary>
        int iMaxRows = -1;
        /// <summary>
        /// Index of the data sheet being processed, in schema order; SetExcel writes results to the
        /// same index.
        /// </summary>
        int iCurrTable = 0;
        /// <summary>
        /// Sheet row number of the first row of the current batch. Row 1 holds the header, so the
        /// first batch starts at 2 and later row numbers are iCurrRow plus the row's index in the
        /// batch.
        /// </summary>
        int iCurrRow = 2;
        /// <summary>
        /// Header of the current data table joined with "|", read once per table and reused by
        /// every batch.
        /// </summary>
        string strRowHeader = "";
        /// <summary>
        /// All CSV rows read so far, batches merged in order. SystemLinkUpdate writes each result
        /// into it, and ProcessOfflineLoad saves it over the CSV file at the end.
        /// </summary>
        DataTable dtCSVData = null;
        /// <summary>
        /// Names of key columns whose values were too long in the current row. When not empty it
        /// replaces the error text written back for that row.
        /// </summary>
        string strReportValueSizeError = "";
        /// <summary>
        /// Set when the command line passed AUTH as the user; btnLogin_Click then starts the run
        /// that was put off.
        /// </summary>
        bool bLoginPrompt = false;
        /// <summary>
        /// True when the run should exit the program when it finishes.
        /// </summary>
        bool bCMDCall = false;
        //---------------------------------
        private System.ComponentModel.IContainer components = null;
        private Panel pnlLoginScreen;
        private Panel pnlUploadScreen;
        private Button btnMapping;
        private TextBox txtMapping;
        private Button btnData;
        private TextBox txtData;
        private Label lblMapping;
        private Button btnSubmit;
        private Button btnCancel;
        private Label lblData;
        private Panel pnlSummary;
        private DataGridView gvSummary;
        private Label lblError;
        private TextBox txtTableName;
        private Label lblTableName;
        private TextBox txtUserName;
        private Label lblUserName;
        private Label lblLoginText;
        private TextBox txtPassword;
        private Label lblPassword;
        private Label lblEnvironmentIdText;
        private Label lblPortNoText;
        private Label lblSystemText;
        private Button btnClear;
        private Button btnLogin;
        private Label lblEnvironment;
        private Label lblPortNo;
        private Label lblSystem;
        private RadioButton rbDataSource;
        private RadioButton rbFile;

        /// <summary>
        /// Interactive start: the login panel is visible and the upload panel hidden until
        /// btnLogin_Click succeeds.
        /// </summary>
        public Form1()
        {
            strDateNow = DateTime.Today.Date.ToString("dd_MM_yyyy");
            //--
            lstMappingData = new List<MAPPING_DATA>(); lstDataEntries = new List<DATA_ENTRY>();
            lstInternalErrors = new List<VALIDATION_STATUS>();
            lstUpdateRows = new List<string>();
            //--
            lstAudits = new List<AUDIT>();
            bStopOverWrite = false;
            dfXMLFull = new DEBUG_FILE(); dfXMLErrors = new DEBUG_FILE(); dfInternalDetail = new DEBUG_FILE(); dfSuccessFailure = new DEBUG_FILE();
            InitializeComponent();
        }
        /// <summary>
        /// Command-line start. strRemainOpen "true" keeps the window open after the run; any other
        /// value makes ProcessOfflineLoad exit the program.
        /// </summary>
        public Form1(string strUsername, string strPassword, string strMappingLoc = "", string strDataLoc = "", string strTableName = "", string strRemainOpen = "")
        {
            strDateNow = DateTime.Today.Date.ToString("dd_MM_yyyy");
            //--
            lstMappingData = new List<MAPPING_DATA>(); lstDataEntries = new List<DATA_ENTRY>();
            lstInternalErrors = new List<VALIDATION_STATUS>();
            lstUpdateRows = new List<string>();
            //--
            lstAudits = new List<AUDIT>();
            bStopOverWrite = false;
            dfXMLFull = new DEBUG_FILE(); dfXMLErrors = new DEBUG_FILE(); dfInternalDetail = new DEBUG_FILE(); dfSuccessFailure = new DEBUG_FILE();
            //--
            ProcessCMDCall(strUsername, strPassword, strMappingLoc, strDataLoc, strTableName, !(strRemainOpen.Trim().ToLower() == "true"));
        }
        /// <summary>
        /// Fills in the upload fields from the arguments. With the user AUTH it only prepares them
        /// and waits for the login button; with real credentials it checks them against DB2 and,
        /// when a mapping path is given, runs the load at once.
        /// </summary>
        private void ProcessCMDCall(string strUsername, string strPassword, string strMappingLoc, string strDataLoc, string strTableName, bool bCMDCall)
        {
            InitializeComponent();
            String strError = "", strFile = "";
            //--
            this.strUsername = strUsername; this.strPassword = strPassword; this.bCMDCall = bCMDCall;
            // AUTH stands in for a user name: the form fills in the paths, sets bLoginPrompt and
            // leaves the login panel showing.
            if (strUsername.ToUpper() == "AUTH")
            {
                if (strMappingLoc != "")
                {
                    // A STD_ prefix points at the Standard Mappings folder beside the executable,
                    // with the prefix removed. When the name does not end in .xls or .xlsx, .xlsx
                    // is added, so STD_Items becomes Standard Mappings\Items.xlsx.
                    if (strMappingLoc.StartsWith("STD_"))
                    {
                        strFile = System.IO.Path.GetDirectoryName(Application.ExecutablePath) + "\\Standard Mappings\\" + strMappingLoc.Substring(4);
                        if (!ValidateMappingFileName(strFile)) strFile = strFile + ".xlsx";
                        txtMapping.Text = strFile;
                    }
                    else txtMapping.Text = strMappingLoc;
                    txtMapping.Refresh();
                    //--
                    ResetDebugFiles();
                }
                //--
                if (strTableName != "")
                {
                    // A table name selects the database reader; an empty data location below turns
                    // either choice into Datasource.
                    txtTableName.Enabled = true; txtTableName.ReadOnly = false;
                    txtTableName.Text = strTableName;
                    txtTableName.BackColor = Color.White;
                    // Setting txtData.Text raises txtData_TextChanged, which sets
                    // strProcessingType again from the file's extension, so the extension decides
                    // between Excel, CSV and MSDatabase.
                    strProcessingType = Processing.MSDATABASE;
                }
                else strProcessingType = Processing.EXCEL;
                //--
                if (strDataLoc != "") txtData.Text = strDataLoc;
                else strProcessingType = Processing.DATASOURCE;
                //--
                bLoginPrompt = true;
            }
            else
            {
                // Real credentials are tested by opening a DB2 connection. On success the upload
                // panel replaces the login panel.
                if (testLoginInfo(ref strError))
                {
                    SetPanelVisible(pnlLoginScreen, false); SetPanelVisible(pnlUploadScreen, true);
                    //--
                    if (strMappingLoc != "")
                    {
                        if (strMappingLoc.StartsWith("STD_"))
                        {
                            strFile = System.IO.Path.GetDirectoryName(Application.ExecutablePath) + "\\Standard Mappings\\" + strMappingLoc.Substring(4);
                            if (!ValidateMappingFileName(strFile)) strFile = strFile + ".xlsx";
                            txtMapping.Text = strFile;
                        }
                        else txtMapping.Text = strMappingLoc;
                        txtMapping.Refresh();
                        //--
                        ResetDebugFiles();
                    }
                    //--
                    if (strTableName != "")
                    {
                        txtTableName.Enabled = true; txtTableName.ReadOnly = false;
                        txtTableName.Text = strTableName;
                        txtTableName.BackColor = Color.White;
                        strProcessingType = Processing.MSDATABASE;
                    }
                    else strProcessingType = Processing.EXCEL;
                    //--
                    if (strDataLoc != "") txtData.Text = strDataLoc;
                    else strProcessingType = Processing.DATASOURCE;
                    //--
                    if (strMappingLoc != "")
                    {
                        // The run starts only when a mapping file was given; otherwise the user
                        // continues from the upload screen.
                        ProcessOfflineLoad(bCMDCall);
                    }
                }
                else
                {
                    // A failed login leaves the login panel up with the error in red.
                    lblLoginText.Text = strError; lblLoginText.ForeColor = Color.Red;
                }
            }
        }
        /// <summary>
        /// Capitalises the first letter only, so "create" becomes "Create" and matches the Action
        /// constants; null or empty gives "".
        /// </summary>
        private static string UppercaseFirst(string str)
        {
            // Return char and concat substring.
            if (String.IsNullOrEmpty(str))
                return string.Empty;

            return char.ToUpper(str[0]) + str.Substring(1);
        }
        //--
        public static string Version
        {
            // Joins the four parts of the assembly version with dots, such as 1.2.3.4.
            get
            {
                var major = System.Reflection.Assembly.GetExecutingAssembly()
                    .GetName().Version.Major.ToString();
                var minor = System.Reflection.Assembly.GetExecutingAssembly()
                    .GetName().Version.Minor.ToString();
                var build = System.Reflection.Assembly.GetExecutingAssembly()
                    .GetName().Version.Build.ToString();
                var revision = System.Reflection.Assembly.GetExecutingAssembly()
                   .GetName().Version.Revision;
                return string.Format("{0}.{1}.{2}.{3}", major, minor, build, revision);
            }
        }
        //--
        private void SetPanelVisible(Panel panel, bool bVisible)
        {
            panel.Visible = bVisible;
        }
        /// <summary>
        /// Records or shows one message and always returns false, so callers can write bValid =
        /// showSystemMessage(...) to log a failure and stop in one step. -E- and -W- go into
        /// lstInternalErrors and leave the label untouched; other tags set the label and its
        /// colour.
        /// </summary>
        private bool showSystemMessage(string strMsg)
        {
            strErrorMessage = strMsg;
            if (!strMsg.StartsWith("-E-") && !strMsg.StartsWith("-W-")) lblError.Text = strMsg;
            // ROW is the running count of recorded messages, so the grid numbers them 0, 1, 2 in
            // the order they came.
            if (strMsg.StartsWith("-E-")) lstInternalErrors.Add(new VALIDATION_STATUS(lstInternalErrors.Count, strMsg));
            else if (strMsg.StartsWith("-W-")) lstInternalErrors.Add(new VALIDATION_STATUS(lstInternalErrors.Count, strMsg));
            else if (strMsg.StartsWith("-I-")) lblError.ForeColor = System.Drawing.Color.Blue;
            else if (strMsg.StartsWith("-L-")) lblError.ForeColor = System.Drawing.Color.Green;
            else lblError.ForeColor = System.Drawing.Color.Black;
            lblError.Refresh();
            // Every message, whatever its tag, also goes to the internal detail log.
            dfInternalDetail.WRITE(true, strMsg);
            return false;
        }
        #region FILEPROCESS METHODS
        /// <summary>
        /// Returns the part after the last slash or backslash, with or without the extension:
        /// "C:\a\b.xlsx" gives "b.xlsx" or "b". A path with no separator gives "".
        /// </summary>
        public string getFileName(string strFilePath, bool bIncludeExtension = true)
        {
            int iLastBackSlash = strFilePath.LastIndexOfAny(new char[] { '\\', '/' });
            int iLastPeriod = strFilePath.LastIndexOf(".");
            //--
            if (iLastBackSlash != -1 && bIncludeExtension) return strFilePath.Substring(iLastBackSlash + 1);
            else if (iLastBackSlash != -1 && iLastPeriod != -1) return strFilePath.Substring(0, iLastPeriod).Substring(iLastBackSlash + 1);
            else if (iLastBackSlash != -1) return strFilePath.Substring(iLastBackSlash + 1);
            else return "";
        }
        /// <summary>
        /// Returns everything before the last slash or backslash: "C:\a\b.xlsx" gives "C:\a"; a
        /// bare name gives "".
        /// </summary>
        public string getFilePath(string strFilePath)
        {
            int iLastBackSlash = strFilePath.LastIndexOfAny(new char[] { '\\', '/' });
            //--
            if (iLastBackSlash != -1) return strFilePath.Substring(0, iLastBackSlash);
            else return "";
        }
        #endregion
        //--
        private bool testLoginInfo(ref string strError)
        {
            // Proves the credentials by opening and closing a DB2 connection. The user and
            // password are added after the configured connection string, so that string has to end
            // with a separator.
            bool bSucceeded = true;
            iDB2Connection myConnection = null;
            //--
            try
            {
                using (myConnection = new iDB2Connection(SystemLink.Default.DB2ConnectionString + "UserID=" + strUsername + ";Password=" + strPassword))
                {
                    myConnection.Open();
                }
            }
            catch
            {
                // Appends the fixed login failure text to whatever the caller already had in
                // strError.
                strError = strError + String.Format(AppMessage.EM0003);
                bSucceeded = false;
            }
            finally
            {
                if (myConnection != null) myConnection.Close();
            }
            //--
            return (bSucceeded);
        }
        //--
        private bool fetchCSVData(string strFile, bool bMapping)
        {
            // Reads a whole source at once and turns each table into "|"-joined strings. For the
            // mapping workbook every sheet becomes a MAPPING_DATA, or the UPDATE rows; for data
            // every table becomes a DATA_ENTRY.
            bool bSucceeded = true;
            DataSet ds;
            //--
            try
            {
                //------
                ds = null;
                // Only the data side can come from an .mdb file; mappings always come from a
                // workbook through GetExcel.
                if (!bMapping && strProcessingType == Processing.MSDATABASE) ds = GetMSDatabase(txtData.Text, txtTableName.Text.Split(','));
                else ds = GetExcel(strFile, bMapping);
                //------
                if (ds.Tables.Count > 0)
                {
                    for (int i = 0; i < ds.Tables.Count; i++)
                    {
                        DataTable table = ds.Tables[i];
                        //----
                        List<string> lstData = new List<string>();
                        string strColumns = "";
                        //----
                        for (int j = 0; j < table.Columns.Count; j++)
                        {
                            // With HDR=YES the driver names empty header cells F1, F2 and so on by
                            // position, and those names are left out; headers "Domain" and "F2"
                            // give "Domain|".
                            if (table.Columns[j].ColumnName != "F" + (j + 1).ToString())
                                strColumns += table.Columns[j].ColumnName + "|";
                        }
                        //----
                        for (int j = 0; j < table.Rows.Count; j++)
                            lstData.Add(String.Join("|", table.Rows[j].ItemArray));
                        //----
                        if (bMapping)
                        {
                            // Sheet names come with a trailing "$", so "Update$" is compared as
                            // "UPDATE".
                            string strTableName = ds.Tables[i].TableName.Replace("$", "").Trim().ToUpper();
                            if (strTableName.Trim().ToUpper() == "UPDATE")
                            {
                                // The UPDATE sheet is not a mapping. Its rows are kept for the
                                // statements SystemLinkUpdate runs after rows whose creates did
                                // not fail for other reasons.
                                lstUpdateRows = lstData;
                            }
                            else
                            {
                                MAPPING_DATA lstMapping = new MAPPING_DATA();
                                // The driver consumed the sheet's first row as column names, so
                                // they are put back as ROWS[0]. The validators can then read rows
                                // by sheet position: 0 domain, 1 action, 2 template, 3 skipped, 4
                                // onward fields.
                                lstData.Insert(0, strColumns);
                                lstMapping.ORDER = i; lstMapping.ROWS = lstData.ToArray();
                                lstMappingData.Add(lstMapping);
                            }
                        }
                        else
                        {
                            DATA_ENTRY DataEntry = new DATA_ENTRY();
                            //--
                            if (txtTableName.Text != "")
                            {
                                // Table names from the comma-separated box are matched to tables
                                // by position. A missing name is logged and the entry keeps "".
                                try { DataEntry.TABLE_NAME = txtTableName.Text.Split(',')[i]; }
                                catch { dfInternalDetail.WRITE(true, "Table Name Failed to be assigned"); }
                            }
                            //--
                            // A database table's header is its column names, and all its records
                            // are data. A sheet read without a header has it in its first row.
                            if (strProcessingType == Processing.MSDATABASE) DataEntry.HEADER_ROW = String.Join("|", table.Columns.Cast<DataColumn>().Select(x => x.ColumnName));
                            else
                            {
                                DataEntry.HEADER_ROW = lstData[0];
                                lstData.RemoveAt(0);
                            }
                            DataEntry.DATA_ROWS = lstData.Select(x => new DATA_ROW(x)).ToArray();
                            lstDataEntries.Add(DataEntry);
                        }
                    }
                }
                else bSucceeded = showSystemMessage(String.Format(AppMessage.EM0001, (bMapping || strProcessingType != Processing.MSDATABASE) ? Processing.EXCEL : Processing.MSDATABASE));
            }
            catch (IOException e)
            {
                // Only IOException is caught here; other errors reach the catch blocks of
                // ValidateMappingContent or ValidateDataContent.
                bSucceeded = showSystemMessage(String.Format(AppMessage.EM0002, e.Message));
                dfInternalDetail.WRITE(true, e.StackTrace);
            }
            //----

            //--
            return (bSucceeded);
        }
        //--
        public void ConstructSchema(String strFile)
        {
            // Writes Schema.ini beside the CSV so the text driver reads it with
            // ColNameHeader=False and every column as Text. The batch readers then get the header
            // as record 0 and values without type guessing.
            StringBuilder sb = new StringBuilder();
            DataTable dt = LoadCSV(strFile);
            //--
            sb.AppendLine("[" + getFileName(strFile, true) + "]");
            sb.AppendLine("ColNameHeader=False");
            for (int i = 0; i < dt.Columns.Count; i++)
            {
                // One colN line per column, named from the header LoadCSV read; headers
                // "Error,Result,Part" give col1="Error" Text, col2="Result" Text, col3="Part"
                // Text.
                sb.AppendLine("col" + (i + 1).ToString() + "=\"" + dt.Columns[i].ColumnName + "\" Text");
            }
            String strFilePath = getFilePath(strFile) + "\\Schema.ini";
            // StreamWriter replaces any Schema.ini already in that folder, and the new one holds
            // only this file's section.
            TextWriter tw = new StreamWriter(strFilePath);
            tw.WriteLine(sb.ToString());
            tw.Close();
        }
        //-
        public DataTable LoadCSV(string strFile)
        {
            // The text driver treats each file in the folder as a table, so the file name is the
            // table name.
            var sql = "Select * FROM [" + getFileName(strFile, true) + "];";
            // HDR=YES here, so the first line supplies the column names that ConstructSchema
            // copies.
            var ConStr = "Provider=Microsoft.Jet.OLEDB.4.0;" + "Data Source=" + getFilePath(strFile) + ";" + "Extended Properties='text;HDR=YES;'";
            //--
            DataTable dt = new DataTable();
            try
            {
                using (OleDbConnection conn = new OleDbConnection(ConStr))
                {
                    using (OleDbCommand cmd = new OleDbCommand(sql, conn))
                    {
                        using (OleDbDataAdapter da = new OleDbDataAdapter(cmd))
                        {
                            da.Fill(dt);
                        }
                    }
                }
            }
            catch (IOException e) { dfInternalDetail.WRITE(false, "Failed to build CSV Schema: " + e.Message); }

            return dt;
        }
        //-
        private bool fetchLimitedCSVRows(string strFile, int iTable, int iStartRow)
        {
            // Reads one batch of the data file starting at sheet row iStartRow and stores it as a
            // single DATA_ENTRY. It reads the header first if this table does not have one yet.
            bool bSucceeded = true;
            DataSet ds;
            //--
            try
            {
                //------
                ds = null;
                // Schema.ini makes the CSV header record 0, so sheet row 2 is record 1 and the
                // start is iStartRow - 1. The workbook reader takes sheet row numbers directly.
                if (strProcessingType == Processing.CSV) ds = GetLimitedCSV(strFile, iStartRow - 1, 0);
                else ds = GetLimitedExcel(strFile, iStartRow, 0);
                //------
                if (strRowHeader == "")
                {
                    DataSet csvHeaders;
                    // The header is a one-row read: CSV record 0 with batch size 1, or sheet rows
                    // 1 to 1, since GetLimitedExcel makes the range end start + size - 1.
                    if (strProcessingType == Processing.CSV) csvHeaders = GetLimitedCSV(strFile, 0, 1);
                    else csvHeaders = GetLimitedExcel(strFile, 1, 1);
                    //--
                    DataTable dtHeaders = csvHeaders.Tables[iTable];
                    // The loop keeps the last row it sees, which for a one-row read is the header.
                    for (int j = 0; j < dtHeaders.Rows.Count; j++)
                        strRowHeader = String.Join("|", dtHeaders.Rows[j].ItemArray);
                }
                //------
                if (ds.Tables.Count > 0)
                {
                    // The first CSV batch table is kept and each later batch's rows are added to it,
                    // so results can be written into it and the whole file saved back by WriteCSV at the end.
                    if (strProcessingType == Processing.CSV && iStartRow == 2) dtCSVData = ds.Tables[iTable];
                    else if (strProcessingType == Processing.CSV) dtCSVData.Merge(ds.Tables[iTable]);
                    // GetLimitedExcel returns every sheet for the same row range; only table
                    // iTable is used for this entry.
                    DataTable table = ds.Tables[iTable];
                    //----
                    List<string> lstData = new List<string>();
                    //----
                    for (int j = 0; j < table.Rows.Count; j++)
                        lstData.Add(String.Join("|", table.Rows[j].ItemArray));
                    //----
                    DATA_ENTRY DataEntry = new DATA_ENTRY();
                    //--
                    if (txtTableName.Text != "")
                    {
                        try { DataEntry.TABLE_NAME = txtTableName.Text.Split(',')[iTable]; }
                        catch { dfInternalDetail.WRITE(true, "Table Name Failed to be assigned"); }
                    }
                    //--
                    DataEntry.HEADER_ROW = strRowHeader;
                    // The first row is dropped only when it equals the header, which keeps a
                    // header that comes at the start of a batch out of the data.
                    if (strRowHeader == lstData[0]) lstData.RemoveAt(0);
                    DataEntry.DATA_ROWS = lstData.Select(x => new DATA_ROW(x)).ToArray();
                    lstDataEntries.Add(DataEntry);
                }
                else bSucceeded = showSystemMessage(String.Format(AppMessage.EM0001, Processing.EXCEL));
            }
            catch (IOException e)
            {
                bSucceeded = showSystemMessage(String.Format(AppMessage.EM0002, e.Message));
            }
            //----
            return (bSucceeded);
        }
        //--
        protected void StoreAuditForXA(string strObjectId, string strProcess, string strResultText, string strErrorText, bool bErrorEncountered)
        {
            // With LogBy set to key, an earlier queued audit for the same key is removed so only
            // the latest remains, until a failure sets bStopOverWrite and earlier entries are
            // kept.
            if (lstAudits == null) lstAudits = new List<AUDIT>();
            for (int i = 0; i < lstAudits.Count; i++)
            {
                switch (SystemLink.Default.LogBy.ToLower())
                {
                    case "key":
                        if (lstAudits[i].KEYS.Trim() == strObjectId.Trim())
                            if (!bStopOverWrite) lstAudits.RemoveAt(i);
                        break;
                }
            }
            // LOGDTE is "1" for years after 1999 followed by yyMMdd, seven characters in all.
            // LOGPID and KEYS both carry the object id. LOGRES becomes Failed whenever an error is
            // flagged, whatever result was passed.
            lstAudits.Add(new AUDIT("INSERT INTO AMFLIB{0}.SYSLNKFB (LOGDTE, LOGTME, LOGUSR, LOGPRC, LOGPID, LOGRES, LOGTXT) VALUES " +
                "(@LOGDTE, @LOGTME, @LOGUSR, @LOGPRC, @LOGPID, @LOGRES, @LOGTXT)"
                , strObjectId
                , (DateTime.Now.Year > 1999 ? "1" : "0") + DateTime.Now.ToString("yyMMdd")
                , DateTime.Now.ToString("HHmmss")
                , strUsername
                , strProcess
                , strObjectId
                , (bErrorEncountered == true ? DataResult.FAILED : strResultText)
                , strErrorText));
            //--
            if (SystemLink.Default.LogBy.ToLower() == "key" & bErrorEncountered == true)
                bStopOverWrite = true;
        }
        protected bool InsertAuditsIntoXA()
        {
            // Writes every queued audit through one connection, with one command per audit.
            bool bSucceeded = true;
            iDB2Connection myConnection = null;
            //--
            try
            {
                using (myConnection = new iDB2Connection(SystemLink.Default.DB2ConnectionString + "UserID=" + strUsername + ";Password=" + strPassword))
                {
                    myConnection.Open();
                    for (int i = 0; i < lstAudits.Count; i++)
                    {
                        using (iDB2Command cmd = myConnection.CreateCommand())
                        {
                            AUDIT audit = lstAudits[i];
                            // The last character of EnvironmentId is the library suffix that fills
                            // {0}, so an id ending in C targets AMFLIBC.
                            String strBib = SystemLink.Default.EnvironmentId; String strB = strBib.Substring(strBib.Length - 1);
                            cmd.CommandText = String.Format(audit.COMMAND, strB);
                            // DeriveParameters asks the driver for the statement's parameters,
                            // which the @LOG names below then fill.
                            cmd.DeriveParameters();
                            //--
                            cmd.Parameters["@LOGDTE"].Value = lstAudits[i].LOGDTE;
                            cmd.Parameters["@LOGTME"].Value = lstAudits[i].LOGTME;
                            cmd.Parameters["@LOGUSR"].Value = lstAudits[i].LOGUSR;
                            cmd.Parameters["@LOGPRC"].Value = lstAudits[i].LOGPRC;
                            cmd.Parameters["@LOGPID"].Value = lstAudits[i].LOGPID;
                            cmd.Parameters["@LOGRES"].Value = lstAudits[i].LOGRES;
                            cmd.Parameters["@LOGTXT"].Value = lstAudits[i].LOGTXT;
                            //--
                            cmd.ExecuteNonQuery();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // The first failed insert ends the loop; later audits are not written, and the
                // error goes to lstInternalErrors.
                bSucceeded = showSystemMessage(string.Format(AppMessage.EM0004, e.Message));
            }
            finally
            {
                if (myConnection != null) myConnection.Close();
            }

            return (bSucceeded);
        }
        //--
        private DATA_ENTRY FetchDataSourceFromXA(string strSQL)
        {
            // Runs the query taken from the first mapping sheet in Datasource mode and returns its
            // result as a DATA_ENTRY, with column names as the header. It returns null when the
            // query fails.
            var ds = new DataSet();
            DATA_ENTRY DataEntry = null;
            iDB2Connection myConnection = null;
            //--
            try
            {
                String strConnString = SystemLink.Default.DB2ConnectionString + "UserID=" + strUsername + ";Password=" + strPassword;
                using (myConnection = new iDB2Connection(strConnString))
                {
                    myConnection.Open();
                    using (iDB2Command cmd = myConnection.CreateCommand())
                    {
                        String strBib = SystemLink.Default.EnvironmentId; String strB = strBib.Substring(strBib.Length - 1);
                        // Newlines become spaces so the keyword scans below can match " FROM " and
                        // the other keywords across line breaks.
                        strSQL = strSQL.Replace("\n", " ");
                        String strParam;
                        //--
                        while (true)
                        {
                            // Replaces each [config_file]name token with the quoted setting named
                            // by the text after the bracket, lowercased. The token runs to the
                            // next space, and the loop repeats until no token is left.
                            strParam = strSQL;
                            if (strParam.ToLower().IndexOf("[config_file]") == -1) break;
                            strParam = strParam.Substring(strParam.ToLower().IndexOf("[config_file]"));
                            if (strParam.IndexOf(" ") != -1) strParam = strParam.Substring(0, strParam.IndexOf(" "));
                            if (strParam != "") strSQL = strSQL.Replace(strParam, "'" + SystemLink.Default[strParam.Substring(strParam.IndexOf("]") + 1).ToLower()].ToString() + "'");
                        }
                        //--
                        string strSQLAction = strSQL;
                        // Despite its name, lstFields collects table names: each pass cuts the
                        // text after FROM, JOIN, UPDATE, INTO or a comma and takes the next word.
                        // lstFilePaths collects any library prefixes written in front of them.
                        List<string> lstFields = new List<string>(), lstFilePaths = new List<string>();
                        //
                        while (true)
                        {
                            //-
                            if (strSQLAction.ToUpper().IndexOf(" FROM ") != -1) strSQLAction = strSQLAction.Substring(strSQLAction.ToUpper().IndexOf(" FROM ") + 6).Trim();
                            else if (strSQLAction.ToUpper().IndexOf(" JOIN ") != -1) strSQLAction = strSQLAction.Substring(strSQLAction.ToUpper().IndexOf(" JOIN ") + 6).Trim();
                            else if (strSQLAction.ToUpper().IndexOf("UPDATE ") != -1) strSQLAction = strSQLAction.Substring(strSQLAction.ToUpper().IndexOf("UPDATE ") + 7).Trim();
                            else if (strSQLAction.ToUpper().IndexOf(" INTO ") != -1) strSQLAction = strSQLAction.Substring(strSQLAction.ToUpper().IndexOf(" INTO ") + 6).Trim();
                            else if (strSQLAction.IndexOf(",") != -1) strSQLAction = strSQLAction.Substring(strSQLAction.IndexOf(",") + 1).Trim();
                            else if (strSQLAction.ToUpper().IndexOf("AMFLIB") != -1)
                            {
                                strSQLAction = strSQLAction.Substring(strSQLAction.ToUpper().IndexOf("AMFLIB")).Trim();
                                // The prefix is kept with its dot, such as "AMFLIBX.", so removing
                                // it below leaves the bare table name to be given the current
                                // suffix.
                                lstFilePaths.Add(strSQLAction.Substring(0, strSQLAction.IndexOf(".") + 1));
                                //--
                                strSQLAction = strSQLAction.Substring(strSQLAction.ToUpper().IndexOf(".") + 1).Trim();
                            }
                            else break;
                            //--
                            if (strSQLAction.IndexOf(" ") != -1) lstFields.Add(strSQLAction.Substring(0, strSQLAction.IndexOf(" ")));
                            else lstFields.Add(strSQLAction);
                            //-
                        }
                        // Each table name is then prefixed with AMFLIB plus the environment
                        // suffix. "SELECT * FROM T1 JOIN T2 ON ..." collects T1 and T2 and runs
                        // against AMFLIBC.T1 and AMFLIBC.T2.
                        String[] arrFilePaths = lstFilePaths.Distinct().ToArray();
                        //--
                        String[] arrFields = lstFields.Distinct().ToArray();
                        //--
                        for (int i = 0; i < arrFilePaths.Length; i++)
                        {
                            strSQL = strSQL.Replace(arrFilePaths[i], "");
                        }
                        for (int i = 0; i < arrFields.Length; i++)
                        {
                            strSQL = strSQL.Replace(arrFields[i], "AMFLIB" + strB + "." + arrFields[i]);
                        }
                        //--
                        cmd.CommandText = strSQL;
                        cmd.DeriveParameters();
                        //--
                        using (iDB2DataAdapter da = new iDB2DataAdapter(cmd))
                        {
                            da.Fill(ds);
                            //--
                            if (ds.Tables.Count > 0)
                            {
                                DataEntry = new DATA_ENTRY();
                                // The header and rows use the same "|" form as the file readers,
                                // so GetDataFromMapField can read them the same way.
                                DataEntry.HEADER_ROW = String.Join("|", ds.Tables[0].Columns.Cast<DataColumn>().Select(x => x.ColumnName).ToArray());
                                String[] data = ds.Tables[0].Rows.Cast<DataRow>().Select(x => String.Join("|", x.ItemArray)).ToArray();
                                DataEntry.DATA_ROWS = data.Select(x => new DATA_ROW(x)).ToArray();
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // A failure is recorded, the SQL goes to the log, and null is returned, so
                // ValidateMappingContent adds no data entry.
                showSystemMessage(string.Format(AppMessage.EM0005, e.Message));
                dfInternalDetail.WRITE(true, strSQL);
            }
            finally
            {
                if (myConnection != null) myConnection.Close();
            }
            //--
            return DataEntry;
        }
        //--
        protected DataSet FetchDataFromXA(string strSQL, String[] arrFieldValues)
        {
            // Runs any statement, select or update, on DB2. @ placeholders are filled by position
            // from arrFieldValues, and table names are prefixed with the environment library as in
            // FetchDataSourceFromXA.
            var ds = new DataSet();
            iDB2Connection myConnection = null;
            //--
            try
            {
                String strConnString = SystemLink.Default.DB2ConnectionString + "UserID=" + strUsername + ";Password=" + strPassword;
                using (myConnection = new iDB2Connection(strConnString))
                {
                    myConnection.Open();
                    using (iDB2Command cmd = myConnection.CreateCommand())
                    {
                        String strBib = SystemLink.Default.EnvironmentId; String strB = strBib.Substring(strBib.Length - 1);
                        //--
                        List<string> lstParams = new List<string>();
                        String strParam = strSQL;
                        // Each @ starts a parameter name that runs to the next space, so "STID =
                        // @STID AND RTID = @RTID" gives STID and RTID, and a name at the very end
                        // takes the rest of the text.
                        while (true)
                        {
                            if (strParam.IndexOf("@") == -1) break;
                            strParam = strParam.Substring(strParam.IndexOf("@") + 1);
                            if (strParam.IndexOf(" ") != -1) lstParams.Add(strParam.Substring(0, strParam.IndexOf(" ")));
                            else lstParams.Add(strParam);
                        }
                        // A "{0}" library placeholder is handled by this scan. "FROM
                        // AMFLIB{0}.RTGOPR WHERE" records "AMFLIB{0}." as a path and RTGOPR as a
                        // table; removing the path and prefixing the table gives AMFLIBC.RTGOPR.
                        List<string> lstFields = new List<string>(), lstFilePaths = new List<string>();
                        string strSQLAction = strSQL;
                        while (true)
                        {
                            //-
                                if (strSQLAction.ToUpper().IndexOf(" FROM ") != -1) strSQLAction = strSQLAction.Substring(strSQLAction.ToUpper().IndexOf(" FROM ") + 6).Trim();
                                else if (strSQLAction.ToUpper().IndexOf(" JOIN ") != -1) strSQLAction = strSQLAction.Substring(strSQLAction.ToUpper().IndexOf(" JOIN ") + 6).Trim();
                                else if (strSQLAction.ToUpper().IndexOf("UPDATE ") != -1) strSQLAction = strSQLAction.Substring(strSQLAction.ToUpper().IndexOf("UPDATE ") + 7).Trim();
                            else if (strSQLAction.ToUpper().IndexOf(" INTO ") != -1) strSQLAction = strSQLAction.Substring(strSQLAction.ToUpper().IndexOf(" INTO ") + 6).Trim();
                            else if (strSQLAction.IndexOf(",") != -1) strSQLAction = strSQLAction.Substring(strSQLAction.IndexOf(",") + 1).Trim();
                            else if (strSQLAction.ToUpper().IndexOf("AMFLIB") != -1)
                            {
                                strSQLAction = strSQLAction.Substring(strSQLAction.ToUpper().IndexOf("AMFLIB")).Trim();
                                lstFilePaths.Add(strSQLAction.Substring(0, strSQLAction.IndexOf(".") + 1));
                                //--
                                strSQLAction = strSQLAction.Substring(strSQLAction.ToUpper().IndexOf(".") + 1).Trim();
                            }
                            else break;
                            //--
                            if (strSQLAction.IndexOf(" ") != -1) lstFields.Add(strSQLAction.Substring(0, strSQLAction.IndexOf(" ")));
                            else lstFields.Add(strSQLAction);
                            //-
                        }
                        string[] arrFilePaths = lstFilePaths.Distinct().ToArray();
                        //-
                        String[] arrFields = lstFields.Distinct().ToArray();
                        //--
                        for (int i = 0; i < arrFilePaths.Length; i++)
                        {
                            strSQL = strSQL.Replace(arrFilePaths[i],"");
                        }
                        for (int i = 0; i < arrFields.Length; i++)
                        {
                            strSQL = strSQL.Replace(arrFields[i], "AMFLIB" + strB + "." + arrFields[i]);
                        }
                        //--
                        cmd.CommandText = strSQL;
                        cmd.DeriveParameters();
                        //--
                        for (int i = 0; i < lstParams.Count; i++)
                        {
                            // Values are matched to placeholders by position and trimmed, so
                            // arrFieldValues must have at least as many entries as the statement
                            // has placeholders.
                            cmd.Parameters["@" + lstParams[i]].Value = arrFieldValues[i].Trim();
                        }
                        //--
                        using (iDB2DataAdapter da = new iDB2DataAdapter(cmd))
                        {
                            // Fill also runs statements that return no rows, such as the UPDATE
                            // sheet's; the DataSet then has no tables.
                            da.Fill(ds);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // On failure the DataSet is returned empty or partly filled and never null, so
                // callers check Tables before they use it.
                showSystemMessage(string.Format(AppMessage.EM0006, e.Message));
                dfInternalDetail.WRITE(true, strSQL);
            }
            finally
            {
                if (myConnection != null) myConnection.Close();
            }
            //--
            return ds;
        }
        public void WriteCSV(string path, DataTable dtable, char separationChar)
        {
            // Writes the table as plain separated lines with the column names first. Values are
            // not quoted, so a value that contains the separator splits into two columns when the
            // file is read back.
            List<string> lines = new List<string>();
            StringBuilder slines = new StringBuilder();
            int j = 0;
            //--
            using (StreamWriter writer = new StreamWriter(path))
            {
                foreach (DataColumn dc in dtable.Columns)
                {
                    slines.Append(dc.ColumnName);
                    // j ends as the number of separators in the header, columns minus one, and the
                    // row loop reuses it; three columns give j = 2 and rows such as "a,b,c".
                    if ((dtable.Columns.Count - 1) > j)
                    {
                        slines.Append(separationChar); j++;
                    }
                }
                //
                lines.Add(slines.ToString());
                for (int i = 0; i < dtable.Rows.Count; i++)
                {
                    slines.Clear();
                    //
                    for (int h = 0; h < dtable.Columns.Count; h++)
                    {
                        slines.Append(Convert.ToString(dtable.Rows[i][h]));
                        // A separator follows every column except the last, the same as in the
                        // header.
                        if (j > (h)) slines.Append(separationChar);

                    }
                    lines.Add(slines.ToString());
                }
                //
                foreach (string sline in lines)
                {
                    writer.WriteLine(sline);
                }
            }
        }
        //--
        private void SetExcel(string FileName, int iRow, string strReturn, string strPass)
        {
            // Writes the error text and result of one row into columns A and B of the sheet being
            // loaded, using the data connection, which was opened with HDR=NO.
            try
            {
                // CloseExcelSheet runs after every batch, so the connection is reopened here when
                // a result is written after that.
                if (oleDataDbConnection.State == ConnectionState.Closed) OpenExcelSheet(FileName, false);
                oleDbConnection = oleDataDbConnection;
                DataTable schemaTable = oleDbConnection.GetOleDbSchemaTable(OleDbSchemaGuid.Tables_Info, null);
                // Results go to the sheet being loaded, in the order the schema returns them.
                DataRow schemaRow = schemaTable.Rows[iCurrTable];
                using (OleDbCommand myOleDbCommand = new OleDbCommand())
                {
                    myOleDbCommand.Connection = oleDbConnection;
                    String strTableName = schemaRow["TABLE_NAME"].ToString();
                    // A range such as [Data$A5:B5] picks one row. With HDR=NO its columns are
                    // named F1 and F2, which the SET clause addresses.
                    myOleDbCommand.CommandText = String.Format(@"UPDATE [{0}$A{1}:B{1}] SET F1=?, F2=?",
                        strTableName.Replace("$", "").Replace("'", ""), iRow.ToString());
                    // OLE DB matches ? parameters by position, so the names only label them. Null
                    // values are sent as "".
                    myOleDbCommand.Parameters.AddWithValue("@F1", strReturn ?? "");
                    myOleDbCommand.Parameters.AddWithValue("@F2", strPass ?? "");
                    myOleDbCommand.ExecuteNonQuery();
                    dfSuccessFailure.WRITE(true, String.Format("[Row {0}] [{1}] [{2}]", iRow, strReturn, strPass));
                }
            }
            catch (Exception e)
            {
                // A failed write is recorded and logged, and the run carries on with the next row.
                showSystemMessage(string.Format(AppMessage.EM0007, iRow, FileName));
                dfInternalDetail.WRITE(true, e.Message);
            }
        }
        /// <summary>
        /// Reads each named table of an .mdb file into its own DataTable, in the order given.
        /// TBL_IMAS returns only approved rows with no submit date; SetMSDatabase stamps that date
        /// after a successful load, so those rows are not read again.
        /// </summary>
        private DataSet GetMSDatabase(string FileName, string[] lstTableNames)
        {
            DataSet ds = new DataSet();
            try
            {
                string cs = @"Provider=Microsoft.ACE.OLEDB.12.0;Data Source={0};";
                //--
                using (OleDbConnection connection = oleDbConnection = new OleDbConnection(string.Format(cs, FileName)))
                {
                    oleDbConnection.Open();
                    for (int i = 0; i < lstTableNames.Length; i++)
                    {
                        using (OleDbCommand myOleDbCommand = new OleDbCommand())
                        {
                            myOleDbCommand.Connection = oleDbConnection;
                            //--
                            if (lstTableNames[i].ToUpper() == "TBL_IMAS") myOleDbCommand.CommandText = String.Format("SELECT * FROM {0} WHERE [ResultSM] = 'Approve' and [DateSubmitted_DM] Is NULL",
                                lstTableNames[i]);
                            else myOleDbCommand.CommandText = String.Format("SELECT * FROM {0}", lstTableNames[i]);
                            //--
                            using (OleDbDataAdapter da = new OleDbDataAdapter())
                            {
                                DataTable dt = new DataTable();
                                da.SelectCommand = myOleDbCommand;
                                da.Fill(dt);
                                ds.Tables.Add(dt);
                            }
                        }
                    }
                    oleDbConnection.Close();
                }
            }
            catch (Exception e)
            {
                // On failure the tables read so far are returned, and fetchCSVData reports an
                // empty set as EM0001.
                showSystemMessage(String.Format(AppMessage.EM0008, e.Message));
            }
            finally
            {
                if (oleDbConnection != null) oleDbConnection.Close();
            }
            return ds;
        }
        /// <summary>
        /// After a successful row, stamps DateSubmitted_DM with today's date on the matching row of
        /// TBL_IMAS, keyed by NewPartNo, so GetMSDatabase's filter leaves that row out next time.
        /// </summary>
        private void SetMSDatabase(string strObjectId, string FileName, string[] lstTableNames)
        {
            try
            {
                string cs = @"Provider=Microsoft.ACE.OLEDB.12.0;Data Source={0};";
                //--
                using (OleDbConnection connection = oleDbConnection = new OleDbConnection(string.Format(cs, FileName)))
                {
                    oleDbConnection.Open();
                    for (int i = 0; i < lstTableNames.Length; i++)
                    {
                        using (OleDbCommand myOleDbCommand = new OleDbCommand())
                        {
                            myOleDbCommand.Connection = oleDbConnection;
                            //--
                            if (lstTableNames[i].ToUpper() == "TBL_IMAS") myOleDbCommand.CommandText = String.Format("UPDATE {0} SET DateSubmitted_DM = '{1}' WHERE [NewPartNo] = @NEWPARTNO;",
                                lstTableNames[i], DateTime.Now.ToString("dd/MM/yyyy"));
                            // The @NEWPARTNO value is matched by position, to the single
                            // placeholder in the statement.
                            myOleDbCommand.Parameters.AddWithValue("@NEWPARTNO", strObjectId);
                            //--
                            myOleDbCommand.ExecuteNonQuery();
                        }
                    }
                    oleDbConnection.Close();
                }
            }
            catch (Exception e)
            {
                showSystemMessage(String.Format(AppMessage.EM0009, e.Message));
            }
            finally
            {
                if (oleDbConnection != null) oleDbConnection.Close();
            }
        }
        //--
        private string GetExcelColumnName(int columnNumber)
        {
            // Turns a 1-based column number into its sheet letters, counting in base 26 with no
            // zero digit. 28 gives modulo 1 and "B", the dividend becomes 1, which gives "A", so
            // the result is "AB"; 0 gives "".
            int dividend = columnNumber;
            string columnName = string.Empty;
            int modulo;

            while (dividend > 0)
            {
                modulo = (dividend - 1) % 26;
                columnName = Convert.ToChar(65 + modulo).ToString() + columnName;
                dividend = (dividend - modulo) / 26;
            }

            return columnName;
        }
        //---
        private void OpenExcelSheet(string FileName, bool bMapping)
        {
            // Opens the mapping or data connection from the connection strings in the settings,
            // where {0} is the file (or the folder for CSV) and {1} the HDR value.
            try
            {
                String strConnectionString = String.Empty;
                var ext = Path.GetExtension(FileName);
                // Mappings use HDR=YES so the first row becomes column names. Data uses HDR=NO so
                // every row keeps its sheet position and columns are named F1, F2 and so on, which
                // SetExcel relies on.
                string HDR = bMapping ? "YES" : "NO";
                if (ext.Equals(".xls", StringComparison.CurrentCultureIgnoreCase))
                {
                    strConnectionString = SystemLink.Default.xlsConnectionString;
                }
                else if (ext.Equals(".csv", StringComparison.CurrentCultureIgnoreCase))
                {
                    strConnectionString = SystemLink.Default.CSVConnectionString;
                }
                else if (ext.Equals(".xlsx", StringComparison.CurrentCultureIgnoreCase))
                {
                    strConnectionString = SystemLink.Default.xlsxConnectionString;
                }
                //--
                if (bMapping)
                {
                    oleMappingDbConnection = new OleDbConnection(string.Format(strConnectionString, FileName, HDR));
                    oleMappingDbConnection.Open();

                }
                else
                {
                    // For CSV the text driver's data source is the folder; the file is then
                    // addressed as a table by name.
                    if (strProcessingType == Processing.CSV) oleDataDbConnection = new OleDbConnection(string.Format(strConnectionString, getFilePath(FileName)));
                    else oleDataDbConnection = new OleDbConnection(string.Format(strConnectionString, FileName, HDR));
                    oleDataDbConnection.Open();
                    dfInternalDetail.WRITE(true, "oleMDataDbConnection -  DATA Connection Open");
                }
            }
            catch (Exception e)
            {
                // Failures are only logged, so a caller may go on with a null or closed connection
                // and fail at its next call.
                dfInternalDetail.WRITE(true, e.Message + " " + e.StackTrace);
            }
        }
        //---
        private void CloseExcelSheet()
        {
            // Closes both connections; the next read or SetExcel call reopens them as needed.
            // Errors while closing are ignored.
            try
            {
                showSystemMessage(String.Format("-L- Writing to Spreadsheet..."));
                //--
                dfInternalDetail.WRITE(true, "Closing Spread Sheet for update");
                if (oleMappingDbConnection != null) oleMappingDbConnection.Close();
                if (oleDataDbConnection != null) oleDataDbConnection.Close();
                dfInternalDetail.WRITE(true, "Spread Sheet Closed");
            }
            catch { }
        }
        //---
        private DataSet GetExcel(string FileName, bool bMapping)
        {
            // Reads every sheet of the workbook into a DataTable named after it, in the order of
            // the schema. An open connection to the same file is reused.
            try
            {
                dfInternalDetail.WRITE(true, "Attempting to open Excel Sheet");
                DataTable table = null;

                _dataTables = new DataSet();
                if (bMapping)
                {
                    // The connection is reopened when it is missing, closed, or open on a
                    // different file.
                    if (oleMappingDbConnection == null) OpenExcelSheet(FileName, bMapping);
                    else if (oleMappingDbConnection.State == ConnectionState.Closed) OpenExcelSheet(FileName, bMapping);
                    else if (oleMappingDbConnection.DataSource != FileName) OpenExcelSheet(FileName, bMapping);
                }
                else
                {
                    if (oleDataDbConnection == null) OpenExcelSheet(FileName, bMapping);
                    else if (oleDataDbConnection.State == ConnectionState.Closed) OpenExcelSheet(FileName, bMapping);
                    else if (oleDataDbConnection.DataSource != FileName) OpenExcelSheet(FileName, bMapping);
                }
                oleDbConnection = bMapping ? oleMappingDbConnection : oleDataDbConnection;
                if(oleDbConnection != null) DBConnectionExists = "oleDBConnection exists";
                else DBConnectionExists = "oleDBConnection does not exist";
                dfInternalDetail.WRITE(true, DBConnectionExists);
                if (oleDbConnection.State == ConnectionState.Closed) dfInternalDetail.WRITE(true, "oleDbConnection - MAPPING Connection Closed");
                else if (oleDbConnection.State == ConnectionState.Open) dfInternalDetail.WRITE(true, "oleDbConnection - MAPPING Connection Open");

                dfInternalDetail.WRITE(true, "Attempting to define dbTableSchema - Excel Sheet");
                // The schema lists the workbook's tables, and each is read in full.
                DataTable dbTableSchema = oleDbConnection.GetOleDbSchemaTable(OleDbSchemaGuid.Tables_Info, null);
                foreach (DataRow schemaRow in dbTableSchema.Rows)
                {
                    using (OleDbCommand myOleDbCommand = new OleDbCommand())
                    {
                        myOleDbCommand.Connection = oleDbConnection;
                        //--
                        myOleDbCommand.CommandText = string.Format("SELECT * FROM [{0}]", schemaRow["TABLE_NAME"].ToString());
                        //--
                        using (OleDbDataAdapter da = new OleDbDataAdapter())
                        {
                            da.SelectCommand = myOleDbCommand;
                            table = new DataTable(schemaRow["TABLE_NAME"].ToString());
                            da.Fill(table);
                            _dataTables.Tables.Add(table);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                showSystemMessage(string.Format(AppMessage.EM0010, e.Message));
                dfInternalDetail.WRITE(true, e.Message + e.StackTrace);
            }
            // Returns the _dataTables field, which the next Get call replaces with a new DataSet.
            return _dataTables;
        }
        /// <summary>
        /// Reads one batch of CSV records starting at a zero-based record index. A batch size of 0
        /// means the BatchSize setting, and the table count is fixed at 1.
        /// </summary>
        private DataSet GetLimitedCSV(string FileName, int iStartRow, int iBatchSize = 0)
        {
            try
            {
                DataTable table = null;
                _dataTables = new DataSet();
                //--
                if (oleDataDbConnection == null) OpenExcelSheet(FileName, false);
                else if (oleDataDbConnection.State == ConnectionState.Closed) OpenExcelSheet(FileName, false);
                else if (oleDataDbConnection.DataSource != FileName) OpenExcelSheet(FileName, false);
                //--
                iBatchSize = iBatchSize == 0 ? int.Parse(SystemLink.Default.BatchSize) : iBatchSize;
                //--
                oleDbConnection = oleDataDbConnection;

                //--
                iMaxTables = 1;
                using (OleDbCommand myOleDbCommand = new OleDbCommand())
                {
                    myOleDbCommand.Connection = oleDbConnection;
                    //--
                    if (iMaxRows == -1)
                    {
                        // The count runs once per file. With ColNameHeader=False it includes the
                        // header line, so a header plus 100 records gives 101, which is also the
                        // last sheet row number that the batch loop runs to.
                        myOleDbCommand.CommandText = string.Format("SELECT COUNT(*) FROM [{0}];", getFileName(FileName, true));
                        using (OleDbDataAdapter da = new OleDbDataAdapter())
                        {
                            da.SelectCommand = myOleDbCommand;
                            table = new DataTable();
                            da.Fill(table);
                            iMaxRows = int.Parse(table.Rows[0].ItemArray[0].ToString());
                        }
                    }
                    myOleDbCommand.CommandText = string.Format("SELECT * FROM [{0}]", getFileName(FileName, true));
                    using (OleDbDataAdapter da = new OleDbDataAdapter())
                    {
                        da.SelectCommand = myOleDbCommand;
                        table = new DataTable(getFileName(FileName, false));
                        // Fill takes a start record and a maximum record count: one batch.
                        da.Fill(iStartRow, iBatchSize, table);
                        _dataTables.Tables.Add(table);
                    }
                }
            }
            catch (Exception e)
            {
                // A failed read leaves the DataSet empty and the failure recorded.
                showSystemMessage(String.Format("-E- Failed To Fetch CSV Data: {0}", e.Message));
            }
            return _dataTables;
        }
        /// <summary>
        /// Reads one batch of rows from every sheet using a cell range per sheet. It counts rows
        /// and sheets on first use and caps the range at the last counted row.
        /// </summary>
        private DataSet GetLimitedExcel(string FileName, int iStartRow, int iBatchSize = 0)
        {
            try
            {
                DataTable table = null;
                _dataTables = new DataSet();
                //--
                if (oleDataDbConnection == null) OpenExcelSheet(FileName, false);
                else if (oleDataDbConnection.State == ConnectionState.Closed) OpenExcelSheet(FileName, false);
                else if (oleDataDbConnection.DataSource != FileName) OpenExcelSheet(FileName, false);
                //--
                iBatchSize = (iBatchSize == 0 ? int.Parse(SystemLink.Default.BatchSize) : iBatchSize) - 1;
                //--
                oleDbConnection = oleDataDbConnection;
                // Both schemas are read on every call: the tables to name the sheets and the
                // columns to find each sheet's width.
                DataTable dbTableSchema = oleDbConnection.GetOleDbSchemaTable(OleDbSchemaGuid.Tables_Info, null);
                DataTable dbColumnSchema = oleDbConnection.GetOleDbSchemaTable(OleDbSchemaGuid.Columns, null);
                //--
                iMaxTables = iMaxTables == -1 ? dbTableSchema.Rows.Count : iMaxTables;
                foreach (DataRow schemaRow in dbTableSchema.Rows)
                {
                    using (OleDbCommand myOleDbCommand = new OleDbCommand())
                    {
                        myOleDbCommand.Connection = oleDbConnection;
                        //--
                        if (iMaxRows == -1)
                        {
                            // The count is taken from sheet iCurrTable and used as the row limit
                            // for every sheet in this call. With HDR=NO it includes row 1.
                            myOleDbCommand.CommandText = String.Format("SELECT COUNT(*) FROM [{0}]", dbTableSchema.Rows[iCurrTable]["TABLE_NAME"].ToString());
                            using (OleDbDataAdapter da = new OleDbDataAdapter())
                            {
                                da.SelectCommand = myOleDbCommand;
                                table = new DataTable();
                                da.Fill(table);
                                iMaxRows = int.Parse(table.Rows[0].ItemArray[0].ToString());
                            }
                        }
                        //--
                        int iColumns = 0;
                        // The width of each sheet comes from how many column-schema entries carry
                        // its name; 5 columns give the letter E.
                        if (dbColumnSchema.Rows.Count > 0)
                            iColumns = dbColumnSchema.AsEnumerable().Where(a => a["TABLE_NAME"].ToString() == schemaRow["TABLE_NAME"].ToString()).Count();
                        String strColName = GetExcelColumnName(iColumns);
                        // The batch size was reduced by one above because the range end is
                        // inclusive: start 2 with size 100 reads [Data$A2:E101], and the end never
                        // goes past iMaxRows.
                        myOleDbCommand.CommandText = string.Format("SELECT * FROM [{0}$A{1}:{2}{3}]", schemaRow["TABLE_NAME"].ToString().Replace("'", "").Replace("$", ""),
                            iStartRow, strColName, ((iStartRow + iBatchSize) > iMaxRows ? iMaxRows : iStartRow + iBatchSize));
                        //--
                        using (OleDbDataAdapter da = new OleDbDataAdapter())
                        {
                            da.SelectCommand = myOleDbCommand;
                            table = new DataTable(schemaRow["TABLE_NAME"].ToString());
                            da.Fill(table);
                            _dataTables.Tables.Add(table);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // A failed read leaves the DataSet empty and the failure recorded.
                showSystemMessage(String.Format(AppMessage.EM0010, e.Message));
            }
            return _dataTables;
        }
        //--
        private bool ValidateMappingFileName(string strFileName)
        {
            //-------
            bool bValid = true;
            // An empty name passes. Otherwise the extension is everything after the last dot, so a
            // name with no dot is compared as a whole and fails.
            if (strFileName.Trim() != "")
            {
                Int32 intDotIndex = strFileName.LastIndexOf('.');
                String strExt = strFileName.Substring(intDotIndex + 1).ToLower();
                //--
                if (strExt != "xls" && strExt != "xlsx") bValid = showSystemMessage(string.Format(AppMessage.EM0011));
            }
            return bValid;
            //-------
        }
        /// <summary>
        /// Besides checking the extension, this sets strProcessingType: .xls and .xlsx give Excel,
        /// .mdb gives MSDatabase and .csv gives CSV. An empty name passes and leaves the type as it
        /// was.
        /// </summary>
        private bool ValidateDataFileName(string strFileName)
        {
            bool bValid = true;
            if (strFileName.Trim() != "")
            {
                Int32 intDotIndex = strFileName.LastIndexOf('.');
                String strExt = strFileName.Substring(intDotIndex + 1).ToLower();
                //--
                if (strExt == "xls" || strExt == "xlsx") strProcessingType = Processing.EXCEL;
                else if (strExt == "mdb") strProcessingType = Processing.MSDATABASE;
                else if (strExt == "csv") strProcessingType = Processing.CSV;
                else bValid = showSystemMessage(string.Format(AppMessage.EM0012));
            }
            return bValid;
        }
        private bool ValidateDomainClass(MAPPING_DATA MappingData, string[] arrColumn, ref string strError)
        {
            // Blank cells are removed first, so the domain is the second non-blank cell wherever
            // it sits in the row.
            arrColumn = arrColumn.Where(x => !string.IsNullOrEmpty(x.Trim())).ToArray();
            //--
            if (arrColumn.Length < 2)
            {
                strError = String.Format(AppMessage.EM0013);
                return false;
            }
            else
            {
                // A "#" in the sheet stands for a dot: "a#b#Item" becomes DOMAIN "a.b.Item" and
                // DOMAIN_BIT "Item".
                MappingData.DOMAIN = arrColumn[1].Trim().Replace("#", ".");
                MappingData.DOMAIN_BIT = MappingData.DOMAIN.Substring(MappingData.DOMAIN.LastIndexOf(".") + 1);
                return true;
            }
        }
        private bool ValidateAction(MAPPING_DATA MappingData, string[] arrColumn, ref string strError)
        {
            // With blanks removed, the row reads: label, action, an optional true or false for
            // CREATE_FAIL_UPDATE, then SQL, condition and source fields.
            // "Action|Create|false|SELECT ...|>0|A|B" gives SQL, CONDITION ">0" and SOURCE_FIELDS
            // A and B.
            arrColumn = arrColumn.Where(x => !string.IsNullOrEmpty(x.Trim())).ToArray();
            //--
            if (arrColumn.Length < 2)
            {
                strError = String.Format(AppMessage.EM0014);
                return false;
            }
            else
            {
                String strAction = arrColumn[1].Trim().ToLower();
                // Besides the four action words, any value containing FLAG is accepted. It is
                // stored with its original casing, and SystemLinkUpdate sends it through
                // ActionInMapping like a custom action.
                if (strAction != Action.CREATE.ToLower() &&
                    strAction != Action.UPDATE.ToLower() &&
                    strAction != Action.DELETE.ToLower() &&
                    strAction != Action.CUSTOM.ToLower() &&
                    strAction.ToUpper().IndexOf("FLAG") == -1)
                {
                    strError = String.Format(AppMessage.EM0015);
                    return false;
                }
                else
                {
                    if (strAction.ToUpper().IndexOf("FLAG") != -1) MappingData.ACTION = arrColumn[1].Trim();
                    else MappingData.ACTION = UppercaseFirst(strAction);
                    //--
                    bool bCFUExists = false;
                    if (arrColumn.Length > 2)
                    {
                        // Only an exact true or false in the third cell is taken as the
                        // create-fail-update switch; anything else there counts as the SQL.
                        if (arrColumn[2].Trim().ToLower() == "true" || arrColumn[2].Trim().ToLower() == "false")
                        {
                            MappingData.CREATE_FAIL_UPDATE = bool.Parse(arrColumn[2].Trim().ToLower());
                            bCFUExists = true;
                        }
                    }
                    // SQL and CONDITION are read only when a cell exists beyond them, so the row
                    // needs at least 5 cells, or 6 with the switch. The cells after the condition
                    // become SOURCE_FIELDS.
                    if (arrColumn.Length > (3 + (bCFUExists == true ? 1 : 0)))
                    {
                        //--
                        MappingData.SQL = arrColumn[2 + (bCFUExists == true ? 1 : 0)].Trim();
                        MappingData.CONDITION = arrColumn[3 + (bCFUExists == true ? 1 : 0)].Trim();
                        List<string> fieldList = new List<string>();
                        for (int i = 4 + (bCFUExists == true ? 1 : 0); i < arrColumn.Length; i++)
                        {
                            if (arrColumn.Length > i)
                                fieldList.Add(arrColumn[i].Trim());
                        }
                        MappingData.SOURCE_FIELDS = fieldList.ToArray();
                    }
                    //--
                    return true;
                }
            }
        }
        private bool ValidateTemplate(MAPPING_DATA MappingData, string[] arrColumn, ref string strError)
        {
            // The second non-blank cell is stored as is; SystemLinkRequest pastes it as raw
            // attribute text into the ApplyTemplate element. Missing cells leave TEMPLATE unset,
            // and the result is always true.
            arrColumn = arrColumn.Where(x => !string.IsNullOrEmpty(x.Trim())).ToArray();
            //--
            if (arrColumn.Length > 1)
                MappingData.TEMPLATE = arrColumn[1];

            return true;
        }
        /// <summary>
        /// Reads a field row by fixed position, with blanks kept: column, attribute, type, key,
        /// size, field. It needs at least three cells and fails on a size whose first part is not a
        /// number.
        /// </summary>
        private bool ValidateMappingCSV(MAPPING_DATA MappingData, string[] arrColumn, ref string strError, out MAPPING_FIELD MappingField)
        {
            if (arrColumn.Length < 3)
            {
                strError = String.Format(AppMessage.EM0016);
                MappingField = null;
                return false;
            }
            else
            {
                MAPPING_FIELD MappingFieldLocal = new MAPPING_FIELD();
                MappingFieldLocal.COLUMN = arrColumn[0].Trim();
                MappingFieldLocal.ATTRIBUTE = arrColumn[1].Trim();
                MappingFieldLocal.TYPE = arrColumn[2].Trim();
                int iTemp = -1;
                //--
                if (arrColumn.Length > 3)
                    if (arrColumn[3].Trim().ToLower() == "y") MappingFieldLocal.KEY = "Y";
                    else MappingFieldLocal.KEY = "N";
                //--
                if (arrColumn.Length > 4)
                {
                    if (arrColumn[4].Trim() == "")
                    {
                        MappingFieldLocal.SIZE = -1;
                    }
                    else
                    {
                        // A size of "10,2" means at most 10 characters and 2 decimal places. A bad
                        // decimal part falls back to -1, meaning no formatting.
                        String[] arrSize = arrColumn[4].Split(',');
                        //--
                        if (!int.TryParse(arrSize[0], out iTemp))
                        {
                            strError = String.Format(AppMessage.EM0017);
                            MappingField = null;
                            return false;
                        }
                        else
                        {
                            MappingFieldLocal.SIZE = iTemp;
                            //--
                            if (arrSize.Length > 1)
                                if (int.TryParse(arrSize[1], out iTemp))
                                    MappingFieldLocal.DECIMAL_PLACES = iTemp;
                                else
                                    MappingFieldLocal.DECIMAL_PLACES = -1;
                        }
                    }
                }
                //--
                if (arrColumn.Length > 5)
                    MappingFieldLocal.FIELD = arrColumn[5];
                //--
                if (MappingData.ACTION.ToLower() == Action.CUSTOM.ToLower() && MappingFieldLocal.FIELD == null)
                {
                    // Custom mappings need FIELD on every row, because ActionInMapping and
                    // BuildDeleteRecords pick values by FIELD name.
                    strError = String.Format(AppMessage.EM0018);
                    MappingField = null;
                    return false;
                }
                else
                {
                    MappingField = MappingFieldLocal;
                    return true;
                }
            }
        }
        private bool ValidateMappingContent()
        {
            // Reads the mapping workbook and validates it. Sheet rows are checked by position, and
            // every error collected is shown in the grid. In Datasource mode the first sheet holds
            // the query that produces the data.
            DATA_ENTRY dataEntry = null; int iBlanks = 0;
            bool bValid = true;
            try
            {
                bValid = fetchCSVData(txtMapping.Text, true);
                //--
                if (bValid)
                {
                    List<VALIDATION_STATUS> Errors = new List<VALIDATION_STATUS>();
                    //--
                    for (int i = 0; i < lstMappingData.Count; i++)
                    {
                        MAPPING_DATA MappingData = lstMappingData[i];
                        //--
                        if (i == 0 && strProcessingType == Processing.DATASOURCE)
                        {
                            for (int j = 0; j < MappingData.ROWS.Length; j++)
                            {
                                if (j == 1) dataEntry = FetchDataSourceFromXA(MappingData.ROWS[j]);
                            }
                        }
                        else
                        {
                            //--
                            List<MAPPING_FIELD> lstMappingFields = new List<MAPPING_FIELD>();
                            String strValidationMessage = "";
                            for (int j = 0; j < MappingData.ROWS.Length; j++)
                            {
                                String[] arrColumn = MappingData.ROWS[j].Split('|');
                                strValidationMessage = "";
                                //--
                                if (j == 0) bValid = ValidateDomainClass(lstMappingData[i], arrColumn, ref strValidationMessage);
                                else if (j == 1) bValid = ValidateAction(lstMappingData[i], arrColumn, ref strValidationMessage);
                                else if (j == 2) bValid = ValidateTemplate(lstMappingData[i], arrColumn, ref strValidationMessage);
                                else if (j == 3) bValid = true;
                                else
                                {
                                    // A row made only of spaces and separators counts as blank.
                                    // The third blank row in a row ends the field list, and single
                                    // gaps are skipped.
                                    String strRow = MappingData.ROWS[j].Trim(new Char[] { ' ', '|' });
                                    if (strRow != "")
                                    {
                                        iBlanks = 0;
                                        MAPPING_FIELD MappingField = null;
                                        bValid = ValidateMappingCSV(lstMappingData[i], arrColumn, ref strValidationMessage, out MappingField);
                                        // An invalid row adds a null field, but its error below
                                        // makes the whole validation fail, so such a list is never
                                        // run.
                                        lstMappingFields.Add(MappingField);
                                    }
                                    else
                                    {
                                        iBlanks++;
                                        if (iBlanks > 2) { break; }
                                    }
                                }
                                if (!bValid)
                                {
                                    // ROW is the sheet number, counting from 1, not the row inside
                                    // the sheet.
                                    Errors.Add(
                                        new VALIDATION_STATUS
                                        {
                                            ROW = i + 1,
                                            MESSAGE = strValidationMessage
                                        });
                                }
                            }
                            lstMappingData[i].FIELDS = lstMappingFields.ToArray();
                        }
                    }
                    //--
                    if (strProcessingType == Processing.DATASOURCE)
                    {
                        // Removing the query sheet leaves only real mappings, and every row
                        // returned by the query gets all of them in sheet order.
                        lstMappingData.Remove(lstMappingData[0]);
                        if (dataEntry != null)
                        {
                            for (int i = 0; i < dataEntry.DATA_ROWS.Length; i++)
                                dataEntry.DATA_ROWS[i].MAPPINGS = lstMappingData.ToArray();
                            lstDataEntries.Add(dataEntry);
                        }
                    }
                    //--
                    if (Errors.Count > 0)
                    {
                        // The grid lists each problem by sheet number, and the run stops with
                        // EM0021.
                        SetPanelVisible(pnlSummary, true);
                        gvSummary.DataSource = Errors;
                        gvSummary.Columns[0].AutoSizeMode = DataGridViewAutoSizeColumnMode.DisplayedCells;
                        gvSummary.Columns[1].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                        gvSummary.Refresh();
                        //--
                        bValid = showSystemMessage(String.Format(AppMessage.EM0021));
                    }
                }
                return bValid;
            }
            catch (Exception e)
            {
                return showSystemMessage(string.Format(AppMessage.EM0022, e.Message));
            }
        }
        //-
        private bool ValidateDataContent(bool bLimited = false, int iTable = 0, int iRow = 2)
        {
            // Reads the data, or one batch of it, blanks the rows to skip, and attaches mappings
            // to every row. It fails when data tables and mapping sheets do not pair up.
            showSystemMessage(String.Format("-L- Building Data Requests..."));
            //--
            String strError = ""; bool bValid = true; int iBlanks = 0;
            //-
            List<VALIDATION_STATUS> Errors = new List<VALIDATION_STATUS>();
            //--
            try
            {
                if (bLimited) bValid = fetchLimitedCSVRows(txtData.Text, iTable, iRow);
                else bValid = fetchCSVData(txtData.Text, false);
                if (bValid)
                {
                    for (int i = 0; i < lstDataEntries.Count; i++)
                    {
                        if (lstDataEntries[i].DATA_ROWS != null)
                        {
                            for (int j = 0; j < lstDataEntries[i].DATA_ROWS.Length; j++)
                            {
                                String[] strDataValues = lstDataEntries[i].DATA_ROWS[j].DATA.Split('|');
                                // A row counts as blank when removing spaces and separators leaves
                                // nothing; such rows are cleared, and the third blank in a row
                                // ends the scan of that entry.
                                String strNoSpacesRow = lstDataEntries[i].DATA_ROWS[j].DATA.Replace(" ", "").Replace("|", "");
                                if (strNoSpacesRow != "")
                                {
                                    iBlanks = 0;
                                    // Index 1 is column B, where SetExcel and the CSV write the
                                    // result, so rerunning a file skips rows that already
                                    // succeeded. Database and Datasource rows are never cleared
                                    // this way.
                                    if (strProcessingType == Processing.EXCEL || strProcessingType == Processing.CSV)
                                    {
                                        //-
                                        //Only clear these for excels as we want the mapping sheet to pick any remainin
                                        //up again in the future
                                        //--
                                        if (strDataValues[1].Trim() != "" && strDataValues[1].Trim().ToLower() == DataResult.SUCCEEDED.ToLower())
                                            lstDataEntries[i].DATA_ROWS[j].DATA = "";
                                        //--CLEAR THE RESULT. if passed then there is no need to process*
                                    }
                                }
                                else
                                {
                                    lstDataEntries[i].DATA_ROWS[j].DATA = "";
                                    iBlanks++;
                                    if (iBlanks > 2) { break; }
                                }
                                //--
                                if (!bValid)
                                {
                                    Errors.Add(
                                        new VALIDATION_STATUS
                                        {
                                            ROW = i + 1,
                                            MESSAGE = strError
                                        });
                                }
                                //-
                            }
                        }
                        else
                        {
                            // An entry with null rows fails validation, but only bValid changes
                            // here; no error row is added.
                            bValid = false; strError = "Data Rows equals null";
                        }
                    }
                    if (Errors.Count > 0)
                    {
                        SetPanelVisible(pnlSummary, true);
                        gvSummary.DataSource = Errors;
                        gvSummary.Columns[0].AutoSizeMode = DataGridViewAutoSizeColumnMode.DisplayedCells;
                        gvSummary.Columns[1].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                        gvSummary.Refresh();
                        //--
                        bValid = showSystemMessage(String.Format(AppMessage.EM0023));
                    }
                    //--
                    if (lstDataEntries.Count > 1)
                    {
                        // With several tables, table i runs only mapping sheet i, so the counts
                        // must match. With one table, every mapping sheet runs on each row in
                        // order.
                        if (lstDataEntries.Count != lstMappingData.Count)
                            bValid = showSystemMessage(String.Format(AppMessage.EM0024));
                        else
                        {
                            for (int i = 0; i < lstDataEntries.Count; i++)
                            {
                                for (int j = 0; j < lstDataEntries[i].DATA_ROWS.Length; j++)
                                    lstDataEntries[i].DATA_ROWS[j].MAPPINGS = new MAPPING_DATA[] { lstMappingData[i] };
                            }
                        }
                    }
                    else for (int i = 0; i < lstDataEntries.Count; i++)
                        {
                            for (int j = 0; j < lstDataEntries[i].DATA_ROWS.Length; j++)
                                lstDataEntries[i].DATA_ROWS[j].MAPPINGS = lstMappingData.ToArray();
                        }
                }
                return bValid;
            }
            catch (Exception e)
            {
                return showSystemMessage(string.Format(AppMessage.EM0025, e.Message));
            }
        }
        //--TO FETCH DATA FROM MAPPING - TO BE USED BEFORE UPDATING DATA IS ADDED
        private string GetDataFromMapField(MAPPING_FIELD MappingField, DATA_ENTRY DataEntry, int i, String strAction)
        {
            // Resolves one mapping field to the string sent for a row. The prefixes in COLUMN
            // choose between a DB2 lookup, a setting, a literal, action-only values and a plain
            // column. Null means the property is left out of the request.
            int k = 0;
            String strReturn = " ";
            //--
            try
            {
                String[] strHeader = DataEntry.HEADER_ROW.Split('|');
                // With no rows, strData is empty, and a plain column lookup returns null.
                String[] strData = (DataEntry.DATA_ROWS.Length != 0) ? DataEntry.DATA_ROWS[i].DATA.Split('|') : new string[0];
                //--
                String[] strSourceFields = new String[] { "", "" };
                // strLook is COLUMN lowercased and trimmed. Literals taken from it by [value],
                // [valuec] and [valueu] therefore arrive in lower case: "[Value]ABC" gives "abc".
                string strLook = MappingField.COLUMN.ToLower().Trim();
                // "A,B [xaLookup] SELECT ... @P1 ... @P2" resolves A and B as plain columns of
                // this row, runs the query with them in order, and returns the first cell of the
                // first row, or null when nothing comes back.
                if (strLook.IndexOf("[xalookup]") != -1)
                {
                    List<string> lstSourceFields = new List<string>();
                    String[] strSourceFieldsTemp = MappingField.COLUMN.Substring(0, strLook.IndexOf("[xalookup]")).Trim().Split(',');
                    // 10 is the length of "[xalookup]". The indices come from strLook but are
                    // applied to COLUMN, which only works because lowercasing keeps the length.
                    String strSQL = MappingField.COLUMN.Substring(strLook.IndexOf("[xalookup]") + 10).Trim();
                    DataSet ds;
                    //--
                    for (int j = 0; j < strSourceFieldsTemp.Length; j++)
                    {
                        String strVal = GetDataFromMapField(
                            CreateNewMappingField(false, strSourceFieldsTemp[j].Trim(), null, null, null),
                            DataEntry, i, strAction);
                        //--
                        lstSourceFields.Add(strVal);
                        //--
                    }
                    ds = FetchDataFromXA(strSQL, lstSourceFields.ToArray());

                    //--
                    if (ds.Tables.Count > 0)
                    {
                        if (ds.Tables[0].Rows.Count > 0)
                        {
                            strReturn = ds.Tables[0].Rows[0].ItemArray[0].ToString();
                        }
                        else strReturn = null;
                    }
                    else strReturn = null;
                }
                else if (strLook.IndexOf("[config_file]") != -1 || strLook.IndexOf("[config file]") != -1)
                {
                    // Both spellings of the token are 13 characters, and Math.Max picks the one
                    // found, since the other gives -1. A blank name after the token uses ATTRIBUTE
                    // as the setting key.
                    String strField = MappingField.COLUMN.Substring(Math.Max(strLook.IndexOf("[config_file]"), strLook.IndexOf("[config file]")) + 13).Trim();
                    if (strField != "") strReturn = SystemLink.Default[strField].ToString();
                    else strReturn = SystemLink.Default[MappingField.ATTRIBUTE].ToString();
                }
                else if (strLook.IndexOf("[value]") != -1) strReturn = strLook.Substring(strLook.IndexOf("[value]") + 7);
                else if (strLook.IndexOf("[createonly]") != -1)
                {
                    // [createonly]col returns the named header column only when the action is
                    // Create and null otherwise. If no header matches, k stays 0 and the first
                    // column is used.
                    if (strAction == Action.CREATE)
                    {
                        for (int j = 0; j < strHeader.Length; j++)
                        {
                            if (strLook.Substring(strLook.IndexOf("[createonly]") + 12).Trim().ToLower() == strHeader[j].ToLower())
                            {
                                k = j; break;
                            }
                        }
                        strReturn = strData[k];
                    }
                    else strReturn = null;
                }
                else if (strLook.IndexOf("[updateonly]") != -1)
                {
                    if (strAction == Action.UPDATE)
                    {
                        for (int j = 0; j < strHeader.Length; j++)
                        {
                            if (strLook.Substring(strLook.IndexOf("[updateonly]") + 12).Trim().ToLower() == strHeader[j].ToLower())
                            {
                                k = j; break;
                            }
                        }
                        strReturn = strData[k];
                    }
                    else strReturn = null;
                }
                else if (strLook.IndexOf("[deleteonly]") != -1)
                {
                    if (strAction == Action.DELETE)
                    {
                        for (int j = 0; j < strHeader.Length; j++)
                        {
                            if (strLook.Substring(strLook.IndexOf("[deleteonly]") + 12).Trim().ToLower() == strHeader[j].ToLower())
                            {
                                k = j; break;
                            }
                        }
                        strReturn = strData[k];
                    }
                    else strReturn = null;
                }
                else if (strLook.IndexOf("[valuec]") != -1)
                {
                    // [valuec] and [valueu] give a literal only for Create or only for Update, and
                    // null otherwise, so the property is sent for that action alone.
                    if (strAction == Action.CREATE) strReturn = strLook.Substring(strLook.IndexOf("[valuec]") + 8);
                    else strReturn = null;
                }
                else if (strLook.IndexOf("[valueu]") != -1)
                {
                    if (strAction == Action.UPDATE) strReturn = strLook.Substring(strLook.IndexOf("[valueu]") + 8);
                    else strReturn = null;
                }
                else
                {
                    //BLANK WAS CAPPED SO JUST NEEDS TO READ blank
                    if (strLook.Trim() != "blank")
                    {
                        //--
                        if (strProcessingType == Processing.EXCEL || strProcessingType == Processing.CSV)
                        {
                            // A plain column in file modes is a letter reference read as base 26,
                            // giving a zero-based index: "C" is 3, index 2; "AB" is 1×26+2 = 28,
                            // index 27. "Blank" skips this part and keeps the single space set at
                            // the start.
                            int num = 0;
                            string strColSplit = strLook.ToUpperInvariant();
                            for (int it = 0; it < strColSplit.Length; it++)
                                num = num * 26 + (strColSplit[it] - 65 + 1);
                            k = num - 1;
                        }
                        else if (strProcessingType == Processing.DATASOURCE)
                        {
                            // In Datasource mode the column is written TABLE.FIELD, and the part
                            // after the dot is matched against the query's column names.
                            String[] strField = new string[2];
                            if (MappingField.COLUMN.Trim() != "") strField = MappingField.COLUMN.Split('.');

                            for (int j = 0; j < strHeader.Length; j++)
                            {
                                if (strField[1].ToLower().Trim() == strHeader[j].ToLower().Trim())
                                {
                                    k = j;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            // In database mode the column is matched by name against the table's
                            // column names, ignoring case.
                            for (int j = 0; j < strHeader.Length; j++)
                            {
                                if (MappingField.COLUMN.ToLower().Trim() == strHeader[j].ToLower().Trim())
                                {
                                    k = j;
                                    break;
                                }
                            }
                        }
                        // An index past the end of the row gives null, so the property is left
                        // out.
                        if (k < strData.Length) strReturn = (strData.Length != 0) ? strData[k] : null;
                        else strReturn = null;
                    }
                }

                if (MappingField.TYPE != null)
                {
                    // N fields send "0" for missing or empty values. DECIMAL_PLACES builds a
                    // custom format: 2 gives "{0:#.00}", so "12.5" becomes "12.50", and 0 becomes
                    // ".00" because "#" prints no leading zero.
                    if (MappingField.TYPE.ToUpper() == "N")
                    {
                        if (strReturn == null) strReturn = "0";
                        else if (strReturn == "") strReturn = "0";
                        if (MappingField.DECIMAL_PLACES != -1)
                        {
                            String strFormatter = "{0:#";
                            for (int j = 0; j < MappingField.DECIMAL_PLACES; j++) strFormatter += (j == 0) ? ".0" : "0";
                            strFormatter += "}";
                            // The value is parsed as a decimal, so every digit is kept, with the
                            // current culture, so a comma decimal separator is accepted. The
                            // result is normalised to a dot on the next line.
                            strReturn = String.Format(strFormatter, decimal.Parse(strReturn, NumberStyles.Float | NumberStyles.AllowThousands, currentCulture));
                            strReturn = strReturn.Replace(',', '.');
                        }
                        //--
                    }
                    else if (MappingField.TYPE.ToUpper() == "D")
                    {
                        int iReturn = 0; bool bDate = false;
                        DateTime result = default(DateTime);
                        //--
                        if (strReturn == null) strReturn = "";
                        // D fields drop leading zeros and surrounding spaces first. A seven-digit
                        // number then gains 19000000, turning its leading 1 into the 20 of a year,
                        // and is parsed as yyyyMMdd.
                        strReturn = strReturn.TrimStart(' ', '0').TrimEnd(' ');
                        //--
                        if (int.TryParse(strReturn, out iReturn))
                        {
                            iReturn = iReturn + 19000000;
                            if (strReturn.Length == 7)
                            {
                                bDate = DateTime.TryParseExact(iReturn.ToString(),
                                    "yyyyMMdd", new CultureInfo("en-US"), DateTimeStyles.None, out result);
                            }
                        }
                        if (bDate) strReturn = result.ToString("yyyyMMdd");
                        // Anything else is parsed as a general date in the current culture and
                        // sent as yyyyMMdd, or as "00000000" if that fails.
                        if (!bDate)
                        {
                            bDate = DateTime.TryParse(strReturn, out result);
                            if (bDate) strReturn = result.ToString("yyyyMMdd");
                            else strReturn = "00000000";
                        }
                    }
                }
                //-
                if (strReturn != null)
                {
                    // The TrimData setting chooses the trimming: always, left only and right only
                    // (with or without the space); any other value leaves spaces in place.
                    if (SystemLink.Default.TrimData.ToLower().Trim() == "always") strReturn = strReturn.Trim(' ');
                    else if (SystemLink.Default.TrimData.ToLower().Trim() == "left only" || SystemLink.Default.TrimData.ToLower().Trim() == "leftonly") strReturn = strReturn.TrimStart(' ');
                    else if (SystemLink.Default.TrimData.ToLower().Trim() == "right only" || SystemLink.Default.TrimData.ToLower().Trim() == "rightonly") strReturn = strReturn.TrimEnd(' ');
                }
                //-
                if (MappingField.KEY == "Y" && strReturn.Length == 0) strReturn = " ";
                // A value longer than SIZE is left out, with a -W- message naming the header at k.
                // Key fields are also listed in strReportValueSizeError, which SystemLinkUpdate
                // writes back in place of the row's error text.
                if (strReturn != null)
                {
                    if (MappingField.SIZE != -1 && strReturn.Length > MappingField.SIZE)
                    {
                        showSystemMessage(String.Format(AppMessage.EM0038, strHeader[k]));
                        if (MappingField.KEY == "Y")
                        {
                            if (strReportValueSizeError == "") strReportValueSizeError = "Size Limit Exceeded: ";
                            strReportValueSizeError += strHeader[k] + ", ";
                        }
                        return null;
                    }
                    return strReturn;
                }
                return null;
            }
            catch (Exception e)
            {
                // Any failure while resolving is recorded and gives null, so the property is left
                // out and the request still goes ahead.
                showSystemMessage(String.Format(AppMessage.EM0026, e.Message));
                return null;
            }
            //---
        }
        private MAPPING_FIELD CreateNewMappingField(bool bValue, String strColumn, String strAttribute = null, String strType = null, String strKey = null)
        {
            // Builds a field on the fly. bValue marks the text as a literal with a [Value] prefix,
            // an empty column becomes "Blank", and KEY defaults to N. TYPE stays null and SIZE -1,
            // so no conversion or length check applies.
            MAPPING_FIELD MappingField = new MAPPING_FIELD();
            MappingField.COLUMN = strColumn.Trim() != "" ? (bValue ? "[Value]" : "") + strColumn : "Blank";
            if (strAttribute != null) MappingField.ATTRIBUTE = strAttribute;
            if (strType != null) MappingField.TYPE = strType;
            if (strKey != null) MappingField.KEY = strKey;
            else MappingField.KEY = "N";

            return MappingField;
        }
        private List<MAPPING_DATA> BuildDeleteRecords(DATA_ENTRY DataEntry)
        {
            // For the one ClientId the code special-cases, finds the routing operations stored in
            // DB2 that the data does not list and returns one Delete mapping per operation, or
            // null when there are none.
            try
            {
                List<MAPPING_DATA> lstDelMappings = new List<MAPPING_DATA>();
                string strStid = "", strRtid = "", strRtvr = "";
                int rtidPos = -1, opseqPos = -1;
                //--
                for (int i = 0; i < DataEntry.DATA_ROWS[0].MAPPINGS.Length; i++)
                {
                    // Only custom mappings qualify, and only when ClientId equals the literal
                    // checked here; the routing-operation domain is tested next.
                    if (DataEntry.DATA_ROWS[0].MAPPINGS[i].ACTION.ToLower() == Action.CUSTOM.ToLower() && SystemLink.Default.ClientId == "FENNONO")
                    {
                        // The {0} is removed and the environment library added by
                        // FetchDataFromXA's table scan.
                        String strSQLSelect = @"SELECT * FROM AMFLIB{0}.RTGOPR WHERE STID = @STID AND RTID = @RTID AND RTVR = @RTVR";
                        MAPPING_FIELD[] mappingFields = DataEntry.DATA_ROWS[0].MAPPINGS[i].FIELDS;
                        //--
                        if (lstMappingData[i].DOMAIN.ToLower() == "com.mapics.epdm.routingoperation")
                        {
                            for (int j = 0; j < DataEntry.DATA_ROWS.Length; j++)
                            {
                                for (int k = 0; k < mappingFields.Length; k++)
                                {
                                    // STID, RTID and RTVR are overwritten on every row, so the
                                    // lookup uses the routing of the last data row. The positions
                                    // of RTID and OPSEQ are kept for matching below.
                                    if (mappingFields[k].FIELD.Trim().ToUpper() == "STID")
                                        strStid = GetDataFromMapField(mappingFields[k], DataEntry, j, "");
                                    else if (mappingFields[k].FIELD.Trim().ToUpper() == "RTID") {rtidPos = k; strRtid = GetDataFromMapField(mappingFields[k], DataEntry, j, "");}
                                    else if (mappingFields[k].FIELD.Trim().ToUpper() == "RTVR")
                                        strRtvr = GetDataFromMapField(mappingFields[k], DataEntry, j, "");
                                    else if (mappingFields[k].FIELD.Trim().ToUpper() == "OPSEQ")
                                        opseqPos = k;
                                }
                            }
                            //--
                            DataSet dsTemp = FetchDataFromXA(strSQLSelect, new String[] { strStid, strRtid, strRtvr });
                            //--
                            if (dsTemp.Tables != null)
                            {
                                if (dsTemp.Tables[0].Rows.Count > 0)
                                {
                                    //--start
                                    for (int j = 0; j < DataEntry.DATA_ROWS.Length; j++)
                                    {
                                        // Each data row's routing id and sequence mark matching
                                        // stored operations as deleted; whatever is left is what
                                        // the data does not list.
                                        string strId = GetDataFromMapField(mappingFields[rtidPos], DataEntry, j, "").Trim();
                                        string strSeq = GetDataFromMapField(mappingFields[opseqPos], DataEntry, j, "").Trim();
                                        //--
                                        for(int k = 0; k < dsTemp.Tables[0].Rows.Count; k++)
                                        {
                                            // The Original version is read because rows deleted on
                                            // earlier passes no longer have a current version, and
                                            // reading it would throw.
                                            string rowId =
                                                dsTemp.Tables[0].Rows[k]["RTID", DataRowVersion.Original].ToString().Trim();
                                            string rowSeq =
                                                dsTemp.Tables[0].Rows[k]["OPSEQ", DataRowVersion.Original].ToString().Trim();
                                            if (rowId == strId && rowSeq == strSeq)
                                                dsTemp.Tables[0].Rows[k].Delete();
                                        }
                                        //--
                                    }
                                    //--
                                    dsTemp.AcceptChanges();
                                    //--
                                    if (dsTemp.Tables[0].Rows.Count > 0)
                                    {
                                        // AcceptChanges has removed the deleted rows, so every row
                                        // left here becomes a Delete request.
                                        for (int j = 0; j < dsTemp.Tables[0].Rows.Count; j++)
                                        {
                                            MAPPING_DATA Mapping_Data = new MAPPING_DATA();
                                            Mapping_Data.DOMAIN = "com.mapics.epdm.RoutingOperation"; Mapping_Data.DOMAIN_BIT = "RoutingOperation";
                                            // Action and XML_ACTION are both Delete, so
                                            // SystemLinkRequest sends the request without a
                                            // template.
                                            Mapping_Data.XML_ACTION = Action.DELETE; 
                                            Mapping_Data.ACTION = Action.DELETE; Mapping_Data.TEMPLATE = "none";
                                            Mapping_Data.ROWS = lstMappingData[i].ROWS;
                                            //--
                                            List<MAPPING_FIELD> lstMapField = new List<MAPPING_FIELD>();
                                            // Each delete identifies an operation by four [Value]
                                            // key literals, which RecordList reads with iRow -1.
                                            lstMapField.Add(CreateNewMappingField(true, dsTemp.Tables[0].Rows[j]["STID"].ToString(), "site","", "Y"));
                                            lstMapField.Add(CreateNewMappingField(true, dsTemp.Tables[0].Rows[j]["RTID"].ToString(), "routingIdentifier","", "Y"));
                                            lstMapField.Add(CreateNewMappingField(true, dsTemp.Tables[0].Rows[j]["RTVR"].ToString(), "routingVersion","", "Y"));
                                            lstMapField.Add(CreateNewMappingField(true, dsTemp.Tables[0].Rows[j]["OPSEQ"].ToString(), "operationSequence","", "Y"));
                                            //--
                                            Mapping_Data.FIELDS = lstMapField.ToArray();
                                            //--
                                            lstDelMappings.Add(Mapping_Data);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                //--
                if (lstDelMappings.Count > 0) return lstDelMappings;
                // Null rather than an empty list; SystemLinkUpdate loops over an empty list in its
                // place.
                return null;
            }
            catch (Exception ex)
            {
                // A failure is recorded and no deletes are sent.
                showSystemMessage(String.Format(AppMessage.EM0027, ex.Message));
                return null;
            }
        }
        private void ActionInMapping(DATA_ENTRY DataEntry, int iDataRow, MAPPING_DATA MappingData)
        {
            //--
            try
            {
                // Chooses XML_ACTION for a custom or flag mapping. For the special-cased client's
                // routing and routing-operation domains, it compares the row with what DB2 holds.
                // Every other case ends as None, so no request is sent.
                String strAction = Action.NONE;
                if (MappingData.ACTION.ToLower() == Action.CUSTOM.ToLower() && SystemLink.Default.ClientId == "FENNONO")
                {
                    String strSQLSelect = "";
                    MAPPING_FIELD[] mappingFields = MappingData.FIELDS.ToArray();
                    if (MappingData.DOMAIN.ToLower() == "com.mapics.epdm.routing")
                    {
                        // For a routing header, a missing record means Create. A different RTHD
                        // value means Update, and an equal one leaves None.
                        strSQLSelect = @"SELECT * FROM AMFLIB{0}.RTGHDR WHERE STID = @STID AND RTID = @RTID AND RTVR = @RTVR";
                        String strStid = "", strRtid = "", strRtvr = "";
                        String strRthd = "";
                        int rthdPos = -1;
                        for (int i = 0; i < mappingFields.Length; i++)
                        {
                            if (mappingFields[i].FIELD.Trim().ToUpper() == "STID")
                                strStid = GetDataFromMapField(mappingFields[i], DataEntry, iDataRow, "");
                            else if (mappingFields[i].FIELD.Trim().ToUpper() == "RTID")
                                strRtid = GetDataFromMapField(mappingFields[i], DataEntry, iDataRow, "");
                            else if (mappingFields[i].FIELD.Trim().ToUpper() == "RTVR")
                                strRtvr = GetDataFromMapField(mappingFields[i], DataEntry, iDataRow, "");
                            else if (mappingFields[i].FIELD.Trim().ToUpper() == "RTHD")
                            { rthdPos = i; strRthd = GetDataFromMapField(mappingFields[i], DataEntry, iDataRow, ""); }
                        }
                        //--
                        DataSet dsTemp = FetchDataFromXA(strSQLSelect, new String[] { strStid, strRtid, strRtvr });
                        //--
                        if (dsTemp.Tables != null)
                        {
                            // If the lookup failed and returned no tables, Tables[0] throws; the
                            // catch records EM0028 and XML_ACTION keeps whatever value it had
                            // before.
                            if (dsTemp.Tables[0].Rows.Count > 0)
                            {
                                // The RTHD value from the row is compared as text with the stored
                                // column named by the mapping's FIELD.
                                bool bDiff = (strRthd != dsTemp.Tables[0].Rows[0][mappingFields[rthdPos].FIELD].ToString());
                                //--
                                if (bDiff) strAction = Action.UPDATE;
                            }
                            else strAction = Action.CREATE;
                        }
                        else strAction = Action.CREATE;
                        //--
                    }
                    else if (MappingData.DOMAIN.ToLower() == "com.mapics.epdm.routingoperation")
                    {
                        // For an operation, the lookup adds OPSEQ to the key, and seven attribute
                        // fields are kept with their mapping positions for comparison.
                        strSQLSelect = @"SELECT * FROM AMFLIB{0}.RTGOPR WHERE STID = @STID AND RTID = @RTID AND RTVR = @RTVR AND OPSEQ = @OPSEQ";
                        String strStid = "", strRtid = "", strRtvr = "", strOpseq = "";
                        String strWorkCenter = "", strMachReq = "", strLabReq = "", strOpDesc = "", strSetupHrs = "", strSetupSize = "", strOpStatus = "";
                        int wkcPos = -1, MCPos = -1, LRPos = -1, ODPos = -1, SHPos = -1, SSPos = -1, OSPos = -1;

                        for (int i = 0; i < mappingFields.Length; i++)
                        {
                            if (mappingFields[i].FIELD.Trim().ToUpper() == "STID")
                                strStid = GetDataFromMapField(mappingFields[i], DataEntry, iDataRow, "");
                            else if (mappingFields[i].FIELD.Trim().ToUpper() == "RTID")
                                strRtid = GetDataFromMapField(mappingFields[i], DataEntry, iDataRow, "");
                            else if (mappingFields[i].FIELD.Trim().ToUpper() == "RTVR")
                                strRtvr = GetDataFromMapField(mappingFields[i], DataEntry, iDataRow, "");
                            else if (mappingFields[i].FIELD.Trim().ToUpper() == "OPSEQ")
                                strOpseq = GetDataFromMapField(mappingFields[i], DataEntry, iDataRow, "");
                            else if (mappingFields[i].FIELD.Trim().ToUpper() == "WKCTR")
                            { wkcPos = i; strWorkCenter = GetDataFromMapField(mappingFields[i], DataEntry, iDataRow, ""); }
                            else if (mappingFields[i].FIELD.Trim().ToUpper() == "RUNMC")
                            { MCPos = i; strMachReq = GetDataFromMapField(mappingFields[i], DataEntry, iDataRow, ""); }
                            else if (mappingFields[i].FIELD.Trim().ToUpper() == "RUNLB")
                            { LRPos = i; strLabReq = GetDataFromMapField(mappingFields[i], DataEntry, iDataRow, ""); }
                            else if (mappingFields[i].FIELD.Trim().ToUpper() == "OPDSC")
                            { ODPos = i; strOpDesc = GetDataFromMapField(mappingFields[i], DataEntry, iDataRow, ""); }
                            else if (mappingFields[i].FIELD.Trim().ToUpper() == "SULHR")
                            { SHPos = i; strSetupHrs = GetDataFromMapField(mappingFields[i], DataEntry, iDataRow, ""); }
                            else if (mappingFields[i].FIELD.Trim().ToUpper() == "SUCSZ")
                            { SSPos = i; strSetupSize = GetDataFromMapField(mappingFields[i], DataEntry, iDataRow, ""); }
                            else if (mappingFields[i].FIELD.Trim().ToUpper() == "OPSTC")
                            { OSPos = i; strOpStatus = GetDataFromMapField(mappingFields[i], DataEntry, iDataRow, ""); }
                        }
                        //--
                        DataSet dsTemp = FetchDataFromXA(strSQLSelect, new String[] { strStid, strRtid, strRtvr, strOpseq });
                        //--
                        if (dsTemp.Tables != null)
                        {
                            if (dsTemp.Tables[0].Rows.Count > 0)
                            {
                                // For routing operations, any difference in the listed fields
                                // triggers an update. Otherwise nothing is sent. Every listed
                                // field must be mapped, or the position lookup throws.
                                bool bDiff = ((strWorkCenter != dsTemp.Tables[0].Rows[0][mappingFields[wkcPos].FIELD].ToString()) ||
                                    (strMachReq != dsTemp.Tables[0].Rows[0][mappingFields[MCPos].FIELD].ToString()) ||
                                    (strLabReq != dsTemp.Tables[0].Rows[0][mappingFields[LRPos].FIELD].ToString()) ||
                                    (strOpDesc != dsTemp.Tables[0].Rows[0][mappingFields[ODPos].FIELD].ToString()) ||
                                    (strSetupHrs != dsTemp.Tables[0].Rows[0][mappingFields[SHPos].FIELD].ToString()) ||
                                    (strSetupSize != dsTemp.Tables[0].Rows[0][mappingFields[SSPos].FIELD].ToString()) ||
                                    (strOpStatus != dsTemp.Tables[0].Rows[0][mappingFields[OSPos].FIELD].ToString()));
                                //--
                                if (bDiff) strAction = Action.UPDATE;
                                else strAction = Action.NONE;
                            }
                            else strAction = Action.CREATE;
                        }
                        else strAction = Action.CREATE;
                    }
                    //--
                }
                // Only Create, Update or Delete are sent; anything else becomes None, and
                // SystemLinkRequest then builds no request.
                if (strAction != Action.NONE && strAction != Action.CUSTOM) MappingData.XML_ACTION = strAction;
                else MappingData.XML_ACTION = Action.NONE;
            }
            catch (Exception e)
            {
                showSystemMessage(String.Format(AppMessage.EM0028, e.Message));
            }
        }
        private void SystemLinkError(DATA_ROW Data_Row, int j, int k, string strError, string strResponse)
        {
            // Records a failed transaction on mapping k: it adds the error text and Failed to its
            // arrays and logs the request and the reformatted response. j is the row's index in
            // the batch, and -1 is used for deletes.
            showSystemMessage(strError);
            List<string> ERROR = Data_Row.MAPPINGS[k].ERROR.ToList();
            List<string> RESULT = Data_Row.MAPPINGS[k].RESULT.ToList();
            ERROR.Add(strError);
            RESULT.Add(DataResult.FAILED);
            Data_Row.MAPPINGS[k].ERROR = ERROR.ToArray();
            Data_Row.MAPPINGS[k].RESULT = RESULT.ToArray();
            //---
            String strXML_Main = Environment.NewLine + strXmlDoc + Environment.NewLine;
            // Putting a newline after every ">" spreads the response over lines for the logs; the
            // row number is iCurrRow + j.
            String strXML_Return = Environment.NewLine + "XML for Row " + (iCurrRow + j).ToString() + Environment.NewLine + strResponse.Replace(">", ">" + Environment.NewLine) + Environment.NewLine;
            dfXMLFull.WRITE(true, strXML_Main + strXML_Return);
            dfXMLErrors.WRITE(true, strXML_Return);
        }
        //--
        private XmlReader PostXML(ref WebClient client, string strXml, string strSystemURL, out string strResponse)
        {
            // Posts the document as text/xml and returns a reader over the parsed reply. An empty
            // document is not sent at all: the reply is "" and the reader has nothing to read.
            if (strXml != "")
            {
                dfInternalDetail.WRITE(true, "Posting XML...");
                // The request is sent, and the response read, as UTF-8, XML's default encoding.
                byte[] byXmlData = System.Text.Encoding.UTF8.GetBytes(strXml);
                client.Headers.Add("Content-Type", "text/xml");
                // The same WebClient is used for the whole session. A reply that is not
                // well-formed XML makes XDocument.Parse throw to the caller.
                byte[] byResponse = client.UploadData(strSystemURL, byXmlData);
                //--
                strResponse = System.Text.Encoding.UTF8.GetString(byResponse);
                XDocument xmlResult = XDocument.Parse(strResponse);
                //--
                dfInternalDetail.WRITE(true, "...Response Recieved");
                //--
                return xmlResult.CreateReader();
            }
            else
            {
                // The empty case is what a mapping with action None produces.
                strResponse = ""; return new XDocument().CreateReader();
            }
        }
        //--
        private bool ProcessSheetCondition(DATA_ENTRY DataEntry, int iDataRow, MAPPING_DATA MappingData)
        {
            // Decides whether a mapping runs for a row. It passes when SQL or CONDITION is
            // missing. Otherwise it runs SQL with the row's source values and compares the first
            // cell of the result as an integer with the number in CONDITION.
            bool bValid = true;
            string strSQL = "";
            string strCondition = "";
            List<string> lstSourceFields = new List<string>();
            string[] arrLogical = { ">", "<", "=" };
            //--
            dfInternalDetail.WRITE(true, "-L- Process Sheet Condition...");
            //--
            try
            {
                if (MappingData.SQL != null && MappingData.SQL != "") strSQL = MappingData.SQL;
                if (MappingData.CONDITION != null && MappingData.CONDITION != "") strCondition = MappingData.CONDITION;
                //--
                if (strSQL != "" && strCondition != "")
                {
                    if (MappingData.SOURCE_FIELDS != null)
                    {
                        for (int i = 0; i < MappingData.SOURCE_FIELDS.Length; i++)
                        {
                            MAPPING_FIELD mapField = CreateNewMappingField(false, MappingData.SOURCE_FIELDS[i], null, null, null);
                            lstSourceFields.Add(GetDataFromMapField(mapField, DataEntry, iDataRow, ""));
                        }
                    }
                    //--
                    strSQL = strSQL.Replace("[", "@").Replace("]", "");
                    // [NAME] placeholders were rewritten as @NAME for FetchDataFromXA.
                    // SOURCE_FIELDS resolved for this row fill them in order.
                    DataSet ds = FetchDataFromXA(strSQL, lstSourceFields.ToArray());
                    //--
                    if (ds.Tables != null && ds.Tables.Count > 0)
                    {
                        // A result table with no rows leaves bValid true, so the mapping runs.
                        if (ds.Tables[0].Rows.Count > 0)
                        {
                            // The first of >, < and = found in CONDITION decides the comparison,
                            // and the text after it is the number; a result of 3 with ">0" passes.
                            String strRec = ds.Tables[0].Rows[0].ItemArray[0].ToString(); 
                            //--
                            if (strCondition.IndexOf(arrLogical[0]) != -1)
                            {
                                String strValue = strCondition.Substring(strCondition.IndexOf(arrLogical[0]) + 1);
                                bValid = (int.Parse(strRec) > int.Parse(strValue));
                            }
                            else if (strCondition.IndexOf(arrLogical[1]) != -1)
                            {
                                String strValue = strCondition.Substring(strCondition.IndexOf(arrLogical[1]) + 1);
                                bValid = (int.Parse(strRec) < int.Parse(strValue));
                            }
                            else if (strCondition.IndexOf(arrLogical[2]) != -1)
                            {
                                String strValue = strCondition.Substring(strCondition.IndexOf(arrLogical[2]) + 1);
                                bValid = (int.Parse(strRec) == int.Parse(strValue));
                            }
                            //--
                            if (!bValid) dfInternalDetail.WRITE(true, String.Format(AppMessage.EM0040));
                        }
                    }
                    else return showSystemMessage(String.Format(AppMessage.EM0041));
                }
                return bValid;
            }
            catch (Exception ex)
            {
                // Any failure, such as non-numeric text in either operand, is recorded and fails
                // the condition.
                return showSystemMessage(String.Format(AppMessage.EM0029, ex.Message));
            }
        }
        //--
        public string RemoveXMLTags(string strRawInput)
        {
            // Joins the inner text of each element child of the root, each followed by a space.
            string strFinalOutput = string.Empty;
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(strRawInput);
            foreach (XmlNode node in doc.DocumentElement.ChildNodes)
            {
                if (node.NodeType == XmlNodeType.Element)
                    strFinalOutput = strFinalOutput + (node.InnerText + " ");
            }
            return strFinalOutput;
        }
        private bool SystemLinkUpdate()
        {
            // Runs one batch as a full session: log in, send every row's mappings, write results
            // back, queue audits, run deletes and UPDATE statements, insert audits, log out. The
            // return value is whether logout succeeded.
            PROGRAM_PROGRESS Progress = new PROGRAM_PROGRESS();
            // One WebClient for the whole session; each request gets the Content-Type header set
            // in PostXML.
            var client = new WebClient();
            string strResponse = ""; int iFailedMapping = 0;
            string strError = ""; string strResponseMessage = "";
            // One entry per failed create in the current row: true when the server said the record
            // already exists. It decides whether the UPDATE sheet runs.
            List<bool> AnyCreateRecordsExist = new List<bool>();
            //--
            string strSystemURL = "http://" + SystemLink.Default.SystemName + ":" + SystemLink.Default.PortNo + "/SystemLink/servlet/SystemLinkServlet";
            //--
            Cursor.Current = Cursors.WaitCursor;
            //--
            showSystemMessage(String.Format(AppMessage.EM0043));
            //--
            SystemLinkLogin();
            // SystemLinkLogin only builds the document into strXmlDoc; PostXML sends it.
            XmlReader reader = PostXML(ref client, strXmlDoc, strSystemURL, out strResponse);
            //--
            String strXML_Main = Environment.NewLine + strXmlDoc + Environment.NewLine;
            String strXML_Return = Environment.NewLine + strResponse.Replace(">", ">" + Environment.NewLine) + Environment.NewLine;
            // The credentials are masked in the logged request. The response is logged as
            // received.
            strXML_Main = strXML_Main.Replace("userId=\"" + strUsername + "\"", "userId=\"********\"").
                Replace("password=\"" + strPassword + "\"", "password=\"********\"");
            dfXMLFull.WRITE(true, strXML_Main + strXML_Return);
            //--
            while (reader.Read())
            {
                // Reads up to the LoginResponse element. On success the value attribute of the
                // SessionHandle element that follows becomes strSessionHandle for every later
                // request.
                if (reader.NodeType == XmlNodeType.Element)
                {
                    if (reader.Name == "LoginResponse")
                    {
                        // A failed login leaves LOGIN false, so no rows run, no logout is sent and
                        // the method returns false, which stops further batches.
                        if (reader.GetAttribute("actionSucceeded") == "false")
                            Progress.LOGIN = showSystemMessage(String.Format(AppMessage.EM0030, SystemLink.Default.EnvironmentId));
                        else
                        {
                            Progress.LOGIN = true;
                            reader.ReadToFollowing("SessionHandle");
                            strSessionHandle = reader.GetAttribute("value");
                        }
                        break;
                    }
                }
            }
            //--
            if (Progress.LOGIN && strSessionHandle != null)
            {
                for (int j = 0; j < lstDataEntries.Count; j++)
                {
                    dfInternalDetail.WRITE(true, String.Format("{0} Records found", lstDataEntries[j].DATA_ROWS.Length));
                    if (lstDataEntries[j].DATA_ROWS.Length != 0)
                    {
                        for (int i = 0; i < lstDataEntries[j].DATA_ROWS.Length; i++)
                        {
                            // Per-row state starts fresh: flags, response message, size errors,
                            // failed mapping index and create outcomes.
                            Progress.RESET_FOR_ROW(); strResponseMessage = "";
                            strReportValueSizeError = "";
                            // iFailedMapping starts at 0, so a row with no failure takes its audit
                            // domain and action from the first mapping.
                            iFailedMapping = 0; AnyCreateRecordsExist = new List<bool>();
                            //--
                            showSystemMessage(String.Format(AppMessage.EM0044, iCurrRow + i));
                            //--
                            for (int k = 0; k < lstDataEntries[j].DATA_ROWS[i].MAPPINGS.Length; k++)
                            {
                                dfInternalDetail.WRITE(true, String.Format("Mapping sheet {0}", k));
                                // Set when a failed create adds its update copy; it keeps that
                                // create from stopping the row's remaining mappings.
                                bool bUpdateInserted = false;
                                //--
                                if (!Progress.SKIP_MAPPINGS &&
                                    (lstDataEntries[j].DATA_ROWS[i].ROW_RESULT == DataResult.WIP ||
                                    lstDataEntries[j].DATA_ROWS[i].ROW_RESULT == DataResult.SUCCEEDED))
                                {
                                    //--
                                    if ((lstDataEntries[j].DATA_ROWS[i].MAPPINGS[k].ACTION == Action.CUSTOM ||
                                        lstDataEntries[j].DATA_ROWS[i].MAPPINGS[k].ACTION.ToUpper().IndexOf("FLAG") != -1))
                                        ActionInMapping(lstDataEntries[j], i, lstDataEntries[j].DATA_ROWS[i].MAPPINGS[k]);
                                    else lstDataEntries[j].DATA_ROWS[i].MAPPINGS[k].XML_ACTION = lstDataEntries[j].DATA_ROWS[i].MAPPINGS[k].ACTION;
                                    // Custom and flag mappings get their action from
                                    // ActionInMapping, and other mappings send their sheet action;
                                    // a mapping runs only if its sheet condition holds.
                                    if (ProcessSheetCondition(lstDataEntries[j], i, lstDataEntries[j].DATA_ROWS[i].MAPPINGS[k]))
                                    {
                                        // An empty DATA marks a blank row or one that already
                                        // succeeded; it becomes Null, which skips the later
                                        // mappings and the write-back.
                                        if (lstDataEntries[j].DATA_ROWS[i].DATA != "")
                                        {
                                            //-- - Create xml file for the Mapics Request
                                            if (SystemLinkRequest(lstDataEntries[j], lstDataEntries[j].DATA_ROWS[i].MAPPINGS[k], i))
                                            {
                                                // SystemLinkRequest returns false when a key value
                                                // is missing for the special-cased client; the
                                                // transaction then fails without anything being
                                                // posted.
                                                dfInternalDetail.WRITE(true, "Row " + (iCurrRow + i).ToString() + ": XML Compiled");
                                                // Success is assumed until the response shows a
                                                // failed action. A mapping that resolved to None
                                                // posts nothing and counts as a success.
                                                Progress.ROW_SUCCESS = true; Progress.TRANSACTION_SUCCESS = true;
                                                //--
                                                reader = PostXML(ref client, strXmlDoc, strSystemURL, out strResponse);
                                                // Reads the response up to the first Create, Update
                                                // or Delete element that reports
                                                // actionSucceeded="false". strResponseMessage takes
                                                // the (E) texts found anywhere in the response.
                                                while (reader.Read())
                                                {
                                                    if (reader.NodeType == XmlNodeType.Element &&
                                                        reader.GetAttribute("actionSucceeded") == "false")
                                                    {
                                                        //--
                                                        strResponseMessage = extractXMLErrorMessage(strResponse);
                                                        //--
                                                        if (reader.Name == "CreateResponse")
                                                        {
                                                            // A failed create records whether the server said
                                                            // "already exists"; bAnyCreates below needs every
                                                            // failed create of the row to have said so.
                                                            strError = String.Format(AppMessage.EM0033, iCurrRow + i, SystemLink.Default.SystemName);
                                                            if(strResponse.ToLower().IndexOf("already exists") != -1) AnyCreateRecordsExist.Add(true);
                                                            else AnyCreateRecordsExist.Add(false);
                                                            // With create-fail-update, a failed create inserts a
                                                            // copy of the mapping as an update right after it.
                                                            // The loop re-reads MAPPINGS.Length, so the update
                                                            // runs next for this row, as its own transaction.
                                                            if (lstDataEntries[j].DATA_ROWS[i].MAPPINGS[k].CREATE_FAIL_UPDATE)
                                                            {
                                                                if (lstDataEntries[j].DATA_ROWS[i].MAPPINGS[k].ACTION == Action.CREATE)
                                                                {
                                                                    List<MAPPING_DATA> lstMAPP = lstDataEntries[j].DATA_ROWS[i].MAPPINGS.ToList();
                                                                    MAPPING_DATA eleMAPP = new MAPPING_DATA(lstMAPP[k]);
                                                                    eleMAPP.ACTION = Action.UPDATE;
                                                                    eleMAPP.XML_ACTION = Action.UPDATE;
                                                                    lstMAPP.Insert(k + 1, eleMAPP);
                                                                    lstDataEntries[j].DATA_ROWS[i].MAPPINGS = lstMAPP.ToArray();
                                                                    bUpdateInserted = true;
                                                                }
                                                            }
                                                            // iFailedMapping records the mapping index that
                                                            // failed. The audit message below takes its domain
                                                            // and action from it.
                                                            iFailedMapping = k; SystemLinkError(lstDataEntries[j].DATA_ROWS[i], i, k, strError, strResponse);
                                                            // The break leaves the reader loop, so only the
                                                            // first failure in a response is recorded.
                                                            Progress.TRANSACTION_SUCCESS = false;
                                                            break;
                                                        }
                                                        if (reader.Name == "UpdateResponse")
                                                        {
                                                            strError = String.Format(AppMessage.EM0031, iCurrRow + i, SystemLink.Default.SystemName);
                                                            iFailedMapping = k; SystemLinkError(lstDataEntries[j].DATA_ROWS[i], i, k, strError, strResponse);
                                                            Progress.TRANSACTION_SUCCESS = false;
                                                            break;
                                                        }
                                                        if (reader.Name == "DeleteResponse")
                                                        {
                                                            strError = String.Format(AppMessage.EM0032, iCurrRow + i, SystemLink.Default.SystemName);
                                                            iFailedMapping = k; SystemLinkError(lstDataEntries[j].DATA_ROWS[i], i, k, strError, strResponse);
                                                            Progress.TRANSACTION_SUCCESS = false;
                                                            break;
                                                        }
                                                    }
                                                }
                                                //-
                                                if (Progress.TRANSACTION_SUCCESS)
                                                {
                                                    // A successful transaction adds Succeeded and a
                                                    // single space of error text to the mapping, and
                                                    // logs the request and reply.
                                                    strError = " "; //ALLOW SOME SPACE FOR CMD OUT
                                                    List<string> ERROR = lstDataEntries[j].DATA_ROWS[i].MAPPINGS[k].ERROR.ToList();
                                                    List<string> RESULT = lstDataEntries[j].DATA_ROWS[i].MAPPINGS[k].RESULT.ToList();
                                                    ERROR.Add(strError);
                                                    RESULT.Add(DataResult.SUCCEEDED);
                                                    lstDataEntries[j].DATA_ROWS[i].MAPPINGS[k].ERROR = ERROR.ToArray();
                                                    lstDataEntries[j].DATA_ROWS[i].MAPPINGS[k].RESULT = RESULT.ToArray();
                                                    //-
                                                    dfInternalDetail.WRITE(true, "Writing XML to XMLFull...");
                                                    String strXML_Row_Main = Environment.NewLine + strXmlDoc + Environment.NewLine;
                                                    String strXML_Row_Return = Environment.NewLine + "XML for Row " +
                                                        (iCurrRow + i).ToString() + Environment.NewLine +
                                                        strResponse.Replace(">", ">" + Environment.NewLine) +
                                                        Environment.NewLine;
                                                    dfXMLFull.WRITE(true, strXML_Row_Main + strXML_Row_Return);
                                                }
                                                // Closing the reader does not discard strResponse,
                                                // which the later steps still read.
                                                reader.Close();
                                            }
                                            else
                                            {
                                                // The request could not be built, so the transaction
                                                // counts as failed without a post.
                                                Progress.TRANSACTION_SUCCESS = false;
                                            }
                                        }
                                        else
                                        {
                                            //--  * Stop any strResults being attempt to be update for null records *
                                            dfInternalDetail.WRITE(true, "NULL Record found");
                                            // Null stops later mappings for this row, since they
                                            // run only while the result is WorkInProgress or
                                            // Succeeded, and it prevents any write-back.
                                            lstDataEntries[j].DATA_ROWS[i].ROW_RESULT = DataResult.NULL;
                                            //--
                                            strError = " "; //ALLOW SOME SPACE FOR CMD OUT
                                            List<string> ERROR = lstDataEntries[j].DATA_ROWS[i].MAPPINGS[k].ERROR.ToList();
                                            List<string> RESULT = lstDataEntries[j].DATA_ROWS[i].MAPPINGS[k].RESULT.ToList();
                                            ERROR.Add(strError);
                                            RESULT.Add(DataResult.NULL);
                                            lstDataEntries[j].DATA_ROWS[i].MAPPINGS[k].ERROR = ERROR.ToArray();
                                            lstDataEntries[j].DATA_ROWS[i].MAPPINGS[k].RESULT = RESULT.ToArray();
                                        }
                                        if (lstDataEntries[j].DATA_ROWS[i].MAPPINGS[k].CREATE_FAIL_UPDATE)
                                        {
                                            // Under create-fail-update, a failing create that
                                            // inserted its update keeps the row unsuccessful
                                            // without skipping. This lets the inserted update
                                            // decide the outcome. Any mapping sets the row
                                            // result from its own transaction.
                                            Progress.ROW_SUCCESS = Progress.TRANSACTION_SUCCESS;
                                            // A create that failed with no update inserted
                                            // also lands here and stops the remaining sheets.
                                            if (!Progress.ROW_SUCCESS && !bUpdateInserted)
                                            {
                                                Progress.SKIP_MAPPINGS = true;
                                                dfInternalDetail.WRITE(true, "Skip Mapping");
                                            }
                                        }
                                        else if (!Progress.TRANSACTION_SUCCESS)
                                        {
                                            // Without create-fail-update, the first failed
                                            // transaction marks the row failed and skips its
                                            // remaining mappings.
                                            Progress.ROW_SUCCESS = false;
                                            Progress.SKIP_MAPPINGS = true;
                                            dfInternalDetail.WRITE(true, "Skip Mapping");
                                        }
                                        //--
                                    }
                                    else
                                    {
                                        //--
                                        dfInternalDetail.WRITE(true, "Sheet Process Condition Not Met");
                                        // An unmet condition skips the mapping, and its message
                                        // becomes the row's error text. Because the text is not
                                        // empty, the audit records it as an error.
                                        strResponseMessage = "Sheet Process Condition Not Met";
                                        //--
                                    }
                                }
                            }
                            // A row that is not Null succeeds only if ROW_SUCCESS is still set; a
                            // row where no transaction ran is marked Failed.
                            dfInternalDetail.WRITE(true, "Processing of Mapping sheets completed");
                            //--
                            if (lstDataEntries[j].DATA_ROWS[i].ROW_RESULT != DataResult.NULL && Progress.ROW_SUCCESS) lstDataEntries[j].DATA_ROWS[i].ROW_RESULT = DataResult.SUCCEEDED;
                            else if(lstDataEntries[j].DATA_ROWS[i].ROW_RESULT != DataResult.NULL) lstDataEntries[j].DATA_ROWS[i].ROW_RESULT = DataResult.FAILED;
                            //--
                            if (strResponseMessage != "")
                            {
                                // The error text is cut to 150 characters and then filtered to
                                // letters, digits, spaces, brackets and dots.
                                if(strResponseMessage.Length > 150) lstDataEntries[j].DATA_ROWS[i].ROW_ERROR = RemoveSpecialCharacters(strResponseMessage.Substring(0,150));
                                else lstDataEntries[j].DATA_ROWS[i].ROW_ERROR = RemoveSpecialCharacters(strResponseMessage);
                            }
                            //--
                            if (strProcessingType == Processing.EXCEL && lstDataEntries[j].DATA_ROWS[i].ROW_RESULT != DataResult.NULL)
                            {
                                // Results go to sheet row iCurrRow + i, column A for the text and
                                // B for the result. Size errors take the place of the response
                                // text.
                                if (strReportValueSizeError != "") SetExcel(txtData.Text, iCurrRow + i, strReportValueSizeError, lstDataEntries[j].DATA_ROWS[i].ROW_RESULT);
                                else SetExcel(txtData.Text, iCurrRow + i, lstDataEntries[j].DATA_ROWS[i].ROW_ERROR, lstDataEntries[j].DATA_ROWS[i].ROW_RESULT);
                                //--
                                dfInternalDetail.WRITE(true, String.Format("Posted Error Message for Row {0}", (iCurrRow + i)));
                            }
                            else if (strProcessingType == Processing.CSV && lstDataEntries[j].DATA_ROWS[i].ROW_RESULT != DataResult.NULL)
                            {
                                if (dtCSVData != null)
                                {
                                    // dtCSVData holds every batch from sheet row 2 on, so the
                                    // index is the sheet row minus 2: a batch starting at row 102
                                    // with i = 3 writes index 103.
                                    if (dtCSVData.Rows.Count > (iCurrRow + i - 2))
                                    {
                                        // Columns 0 and 1 of the CSV play the part of columns A
                                        // and B in a workbook.
                                        if (strReportValueSizeError != "") dtCSVData.Rows[iCurrRow + i - 2][0] = strReportValueSizeError;
                                        else dtCSVData.Rows[iCurrRow + i - 2][0] = lstDataEntries[j].DATA_ROWS[i].ROW_ERROR;
                                        dtCSVData.Rows[iCurrRow + i - 2][1] = lstDataEntries[j].DATA_ROWS[i].ROW_RESULT;
                                    }
                                }
                                dfSuccessFailure.WRITE(true, String.Format("[Row {0}] [{1}] [{2}]", (iCurrRow + i),
                                    (strReportValueSizeError != "" ? strReportValueSizeError : lstDataEntries[j].DATA_ROWS[i].ROW_ERROR), 
                                    lstDataEntries[j].DATA_ROWS[i].ROW_RESULT));
                                dfInternalDetail.WRITE(true, String.Format("Posted Error Message for Row {0}", (iCurrRow + i)));
                            }
                            //--
                            dfInternalDetail.WRITE(true, "Building Key objects Id");
                            // Builds the audit key. TBL_IMAS rows use their NewPartNo column.
                            // Other rows join the first mapping's field values up to, but not
                            // including, the first field whose KEY is Y, and file rows add "Row"
                            // with the batch index.
                            string strId = "";
                            if (SystemLink.Default.AuditToTable.ToLower() == "true")
                            {
                                //--
                                if (lstDataEntries[j].TABLE_NAME.Trim().ToUpper() == "TBL_IMAS")
                                {
                                    MAPPING_FIELD mappingField = CreateNewMappingField(false, "NewPartNo", null, null, null);
                                    strId = GetDataFromMapField(mappingField, lstDataEntries[j], i, "");
                                }
                                //--
                                else
                                {
                                    for (int jKeys = 0; jKeys < lstDataEntries[j].DATA_ROWS[i].MAPPINGS[0].FIELDS.Length; jKeys++)
                                    {
                                        if (jKeys == 0) strId = "";
                                        if (lstDataEntries[j].DATA_ROWS[i].MAPPINGS[0].FIELDS[jKeys].KEY != "Y")
                                        {
                                            MAPPING_FIELD mappingField = lstDataEntries[j].DATA_ROWS[i].MAPPINGS[0].FIELDS[jKeys];
                                            // Fields A and B ahead of the first key, in file mode,
                                            // give "valA,valB,Row3" once the trailing comma is
                                            // removed.
                                            strId += GetDataFromMapField(mappingField, lstDataEntries[j], i, "") + ",";
                                        }
                                        else break;
                                    }
                                    //--
                                    if (strProcessingType == Processing.EXCEL || strProcessingType == Processing.CSV) strId += "Row" + i.ToString() + ",";
                                    //--
                                    strId = strId.Length > 0 ? strId.Substring(0, strId.Length - 1) : "";
                                }
                                //--
                                if (lstDataEntries[j].DATA_ROWS[i].ROW_RESULT != DataResult.NULL)
                                {
                                    dfInternalDetail.WRITE(true, "Building Audit Message");
                                    //--
                                    try
                                    {
                                        // The audit text is key, domain, action and cleaned
                                        // response of the failed mapping, or of the first mapping
                                        // when none failed, cut to 254 characters when over 255.
                                        String strAuditMessage = (strId + " " + lstDataEntries[j].DATA_ROWS[i].MAPPINGS[iFailedMapping].DOMAIN + " " +
                                            lstDataEntries[j].DATA_ROWS[i].MAPPINGS[iFailedMapping].XML_ACTION + " " + RemoveSpecialCharacters(strResponseMessage));
                                        // The mapping file name, without its extension, is the
                                        // process name. Any response text at all marks the audit
                                        // as an error.
                                        if (strAuditMessage.Length > 255) strAuditMessage = strAuditMessage.Substring(0, 254);
                                        //--
                                        StoreAuditForXA(strId, getFileName(txtMapping.Text, false), lstDataEntries[j].DATA_ROWS[i].ROW_RESULT,strAuditMessage, (strResponseMessage.Length > 0));
                                    }
                                    catch { dfInternalDetail.WRITE(true, "Audit Message failed to send"); }
                                }
                            }
                            //--
                            if (Progress.ROW_SUCCESS && strProcessingType == Processing.MSDATABASE && lstDataEntries[j].TABLE_NAME.Trim().ToUpper() == "TBL_IMAS")
                            {
                                // Only successful TBL_IMAS rows in database mode get their submit
                                // date stamped, which keeps them out of the next read.
                                SetMSDatabase(strId, txtData.Text, txtTableName.Text.Split(','));
                            }
                            // Works as a logical AND over the create outcomes: [true, false, true]
                            // gives false. An empty list, a row with no failed create, gives true.
                            bool bAnyCreates = true;
                            foreach (bool bCreate in AnyCreateRecordsExist)
                                bAnyCreates = (bAnyCreates == true ? bCreate : bAnyCreates);
                            if (bAnyCreates)
                            {
                                dfInternalDetail.WRITE(true, "-L- Processing UPDATE sheet...");
                                List<SQLStatement> lstSQLUpdates = new List<SQLStatement>();
                                // Each UPDATE sheet row has SQL with [NAME] placeholders in column
                                // 0 and column specs in the non-blank cells after it. The specs
                                // are resolved for this row and sent in order.
                                for (int h = 0; h < lstUpdateRows.Count; h++)
                                {
                                    List<string> tempList = new List<string>();
                                    String[] strUpdateStr = lstUpdateRows[h].Split('|');
                                    String SQLCode = strUpdateStr[0].Replace("[", "@").Replace("]", "");
                                    if (SQLCode.Trim() != "")
                                    {
                                        for (int l = 1; l < strUpdateStr.Length; l++)
                                        {
                                            if (strUpdateStr[l].Trim() != "")
                                            {
                                                MAPPING_FIELD mappingField = CreateNewMappingField(false, strUpdateStr[l],null, null, null);
                                                tempList.Add(GetDataFromMapField(mappingField, lstDataEntries[j], i, ""));
                                            }
                                        }
                                        lstSQLUpdates.Add(new SQLStatement(SQLCode, tempList.ToArray()));
                                    }
                                }
                                //--
                                for (var k = 0; k < lstSQLUpdates.Count; k++)
                                {
                                    // The statements run through FetchDataFromXA, and their
                                    // results are not checked.
                                    FetchDataFromXA(lstSQLUpdates[k].SQL, lstSQLUpdates[k].SOURCE_FIELDS);
                                }
                            }
                        }
                        //-- Routing operations that XA holds and the data does not list are deleted
                        foreach (MAPPING_DATA DeleteMapping in BuildDeleteRecords(lstDataEntries[j]) ?? new List<MAPPING_DATA>())
                        {
                            // Deletes are built from the literal key values with row -1. A request
                            // that cannot be built is skipped.
                            if (!SystemLinkRequest(lstDataEntries[j], DeleteMapping)) continue;
                            reader = PostXML(ref client, strXmlDoc, strSystemURL, out strResponse);
                            while (reader.Read())
                            {
                                if (reader.NodeType == XmlNodeType.Element && reader.Name == "DeleteResponse" && reader.GetAttribute("actionSucceeded") == "false")
                                {
                                    // A failed delete is recorded on a throwaway row, so it
                                    // reaches the logs and lstInternalErrors but not any row
                                    // result.
                                    DATA_ROW DeleteRow = new DATA_ROW(); DeleteRow.MAPPINGS = new MAPPING_DATA[] { DeleteMapping };
                                    SystemLinkError(DeleteRow, -1, 0, String.Format(AppMessage.EM0032, iCurrRow - 1, SystemLink.Default.SystemName), strResponse);
                                }
                            }
                            reader.Close();
                        }
                    }
                }
                //--
                InsertAuditsIntoXA();
                // Each batch inserts only its own audit rows.
                lstAudits.Clear();
                //--
                showSystemMessage(String.Format(AppMessage.EM0045));
                //--
                SystemLinkLogout();
                // Logout is posted after the audits are inserted. LOGOUT, the return value, is
                // true only when LogoutResponse reports success.
                reader = PostXML(ref client, strXmlDoc, strSystemURL, out strResponse);
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        if (reader.Name == "LogoutResponse")
                        {
                            if (reader.GetAttribute("actionSucceeded") == "false")
                            {
                                // A failed logout makes the method return false, and
                                // ProcessOfflineLoad then stops sending further batches.
                                Progress.LOGOUT = showSystemMessage(String.Format(AppMessage.EM0034));
                                break;
                            }
                            Progress.LOGOUT = true;
                        }
                    }
                }
                String strXML_Main_LO = Environment.NewLine + strXmlDoc + Environment.NewLine;
                String strXML_Return_LO = Environment.NewLine + strResponse.Replace(">", ">" + Environment.NewLine) + Environment.NewLine;
                // The logout exchange is logged with the session handle, since logout carries no
                // credentials.
                dfXMLFull.WRITE(true, strXML_Main_LO + strXML_Return_LO);
            }
            //--
            Cursor.Current = Cursors.Default;
            return Progress.LOGOUT;
        }
        //--
        public static string RemoveSpecialCharacters(string str)
        {
            // Keeps ASCII letters, digits, spaces, brackets and dots only; "Item 'X-1' exists!"
            // becomes "Item X1 exists".
            StringBuilder sb = new StringBuilder();
            foreach (char c in str)
            {
                if ((c >= '0' && c <= '9') || (c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || c == ' ' || c == '(' || c == ')' || c == '.')
                {
                    sb.Append(c);
                }
            }
            return sb.ToString();
        }
        public XElement NewXEProperty(string strPath, string strValue)
        {
            // Builds a Property element whose Value is a CDATA section, so markup characters in
            // the value are sent as text. Each property is also logged.
            dfInternalDetail.WRITE(true, String.Format("{0}: {1}", strPath, strValue));
            XElement xProperty = new XElement("Property",
                new XAttribute("path", strPath),
                new XElement("Value",
                    new XCData(strValue)));
            return xProperty;
        }
        private XElement RecordList(DATA_ENTRY DataEntry, int iRow, MAPPING_DATA MappingData, out bool bValid)
        {
            // Builds the DomainEntity for a mapping: key fields inside a Key element placed first,
            // the others after it. A row of -1 means literal mode, used for deletes.
            if (iRow != -1) dfInternalDetail.WRITE(true, String.Format("-L- Row{0}: Fetching Map Values...", iRow));
            XElement xeDomainEntity = new XElement("DomainEntity");
            XElement xeTemp = new XElement("Key");
            //--
            bValid = true;
            for (int l = 0; l < MappingData.FIELDS.Length; l++)
            {
                // Fields with an empty column are skipped entirely.
                if (MappingData.FIELDS[l].COLUMN.Trim() != "")
                {
                    String strValue = "";
                    if (iRow != -1)
                    {
                        strValue = GetDataFromMapField(MappingData.FIELDS[l], DataEntry, iRow,
                            MappingData.XML_ACTION);
                    }
                    else
                    {
                        // In literal mode the text after [value] is taken from COLUMN as written,
                        // keeping its case, and "blank" sends a single space.
                        if (MappingData.FIELDS[l].COLUMN.ToLower() != "blank")
                            strValue = MappingData.FIELDS[l].COLUMN.
                                Substring(MappingData.FIELDS[l].COLUMN.ToLower().IndexOf("[value]") + 7);
                        else strValue = " ";
                    }
                    //--
                    if (strValue != null)
                    {
                        // For the special-cased client, a key that resolves to "" invalidates the
                        // whole entity, so SystemLinkRequest does not post it. Null values are
                        // left out for every client.
                        if (SystemLink.Default.ClientId == "FENNONO")
                        {
                            //--Change in version 3.5.2.0 to stop null values getting through to system being updated
                            if (MappingData.FIELDS[l].KEY == "Y" && strValue != "") xeTemp.Add(NewXEProperty(MappingData.FIELDS[l].ATTRIBUTE, strValue));
                            else if (MappingData.FIELDS[l].KEY != "Y") xeDomainEntity.Add(NewXEProperty(MappingData.FIELDS[l].ATTRIBUTE, strValue));
                            else bValid = false;
                            //--
                        }
                        else
                        {
                            if (MappingData.FIELDS[l].KEY == "Y") xeTemp.Add(NewXEProperty(MappingData.FIELDS[l].ATTRIBUTE, strValue));
                            else xeDomainEntity.Add(NewXEProperty(MappingData.FIELDS[l].ATTRIBUTE, strValue));
                        }
                    }
                }
            }
            // Key goes first even when it is empty.
            xeDomainEntity.AddFirst(xeTemp);
            //--
            if (bValid) return xeDomainEntity;
            return null;
        }
        private bool SystemLinkLogout()
        {
            // Builds the logout document into strXmlDoc only; the caller posts it.
            XElement xLogout = new XElement("Logout", new XAttribute("sessionHandle", strSessionHandle));
            //--
            XElement xeSystemLink = new XElement("System-Link", xLogout);
            //--
            // Create the XML document
            XDocument xmlDoc = new XDocument(new XDocumentType("System-Link", null, null, null), xeSystemLink);
            // A document type with no ids serialises as the literal replaced below; the
            // replacement adds the SYSTEM reference to the DTD that the server expects.
            string strDoctypeTemp = "<!DOCTYPE System-Link SYSTEM 'SystemLinkRequest.dtd'>";
            strXmlDoc = xmlDoc.ToString();
            strXmlDoc = strXmlDoc.Replace("<!DOCTYPE System-Link >", strDoctypeTemp);
            return true;
        }
        private bool SystemLinkLogin()
        {
            //***EXAMPLE LOGIN XML
            //<!DOCTYPE System-Link> 
            //<System-Link> 
            //  <Login 
            //     userId="[xa user]" 
            //     password="[xa password]"
            //     maxIdle="900000" 
            //     properties="com.pjx.cas.domain.EnvironmentId=???,              
            //     com.pjx.cas.user.LanguageId=en"> 
            //  </Login> 
            //</System-Link>         
            //--
            XElement xLogin = new XElement("Login",
                    new XAttribute("userId", strUsername),
                    new XAttribute("password", strPassword),
                    new XAttribute("maxIdle", "900000"),
                    new XAttribute("properties",
                        "com.pjx.cas.domain.EnvironmentId=" +
                        SystemLink.Default.EnvironmentId +
                        ", com.pjx.cas.domain.SystemName=" +
                        SystemLink.Default.SystemName + ", com.pjx.cas.user.LanguageId=en"));
            //--
            XElement xeSystemLink = new XElement("System-Link", xLogin);
            //--
            // Create the XML document
            XDocument xmlDoc = new XDocument(new XDocumentType("System-Link", null, null, null), xeSystemLink);
            // The login document carries the credentials, the idle limit and the environment and
            // system properties from the settings; only strXmlDoc is set.
            string strDoctypeTemp = "<!DOCTYPE System-Link SYSTEM 'SystemLinkRequest.dtd'>";
            strXmlDoc = xmlDoc.ToString();
            strXmlDoc = strXmlDoc.Replace("<!DOCTYPE System-Link >", strDoctypeTemp);
            return true;
        }
        private bool SystemLinkRequest(DATA_ENTRY DataEntry, MAPPING_DATA MappingData, int iRow = -1)
        {
            // Builds one Request document for a mapping and a row into strXmlDoc, or "" when the
            // action is None. It returns false when RecordList rejected the entity.
            bool bValid = true;
            if (iRow != -1) dfInternalDetail.WRITE(true, string.Format("-L- Row{0}: Building XML Request...", iRow));
            else dfInternalDetail.WRITE(true, string.Format("-L- Building Delete Requests...", iRow));
            //--
            XCData xCDataTemp = null;
            // With no template, ApplyTemplate gets the CDATA text (none). A real template is
            // pasted in as text after serialising.
            if (MappingData.TEMPLATE.Trim() == "" || MappingData.TEMPLATE.Trim() == "none") xCDataTemp = new XCData("(none)");
            if (MappingData.XML_ACTION != Action.NONE)
            {
                XElement xeActionComponent;
                // A rejected entity comes back null, and XElement ignores null content, so the
                // document is still built, only to be logged as failed.
                XElement xeDomainEntity = RecordList(DataEntry,iRow,MappingData,out bValid);
                //--
                if (iRow != -1)
                {
                    if (MappingData.XML_ACTION != Action.DELETE)
                    {
                        // Create and Update requests are named by lowercased action and domain
                        // part, such as createObject_Item, and carry ApplyTemplate before the
                        // entity.
                        xeActionComponent = new XElement(MappingData.XML_ACTION,
                            new XAttribute("name", MappingData.XML_ACTION.ToLower() + "Object_" + MappingData.DOMAIN_BIT),
                            new XAttribute("domainClass", MappingData.DOMAIN), new XElement("ApplyTemplate",
                                (MappingData.TEMPLATE.Trim() != "" && MappingData.TEMPLATE.Trim() != "none") ? null : xCDataTemp), xeDomainEntity);
                    }
                    else
                    {
                        // Delete requests carry no ApplyTemplate, and neither do literal-mode
                        // requests below.
                        xeActionComponent = new XElement(MappingData.XML_ACTION,
                            new XAttribute("name", MappingData.XML_ACTION.ToLower() + "Object_" + MappingData.DOMAIN_BIT),
                            new XAttribute("domainClass", MappingData.DOMAIN), xeDomainEntity);
                    }
                }
                else
                {
                    xeActionComponent = new XElement(MappingData.XML_ACTION,
                        new XAttribute("name", MappingData.XML_ACTION.ToLower() + "Object_" + MappingData.DOMAIN_BIT),
                        new XAttribute("domainClass", MappingData.DOMAIN), xeDomainEntity);
                }
                //--
                XElement xRequest = new XElement("Request",
                    new XAttribute("sessionHandle", strSessionHandle),
                    new XAttribute("workHandle", "*new"),
                    new XAttribute("broker", "EJB"),
                    new XAttribute("maxIdle", 1000),
                    xeActionComponent);
                //--
                
                XElement xeSystemLink = new XElement("System-Link", xRequest);
                //--
                // Create the XML document
                XDocument xmlDoc = new XDocument(new XDocumentType("System-Link", null, null, null), xeSystemLink);
                strXmlDoc = xmlDoc.ToString();
                // An empty ApplyTemplate serialises as "<ApplyTemplate />". The template text is
                // put in as raw attributes, so it must be written as name="value" pairs.
                if (MappingData.TEMPLATE.Trim() != "" && MappingData.TEMPLATE.Trim() != "none")
                    strXmlDoc = strXmlDoc.Replace("<ApplyTemplate />", "<ApplyTemplate " + MappingData.TEMPLATE + "></ApplyTemplate>");
                strXmlDoc = strXmlDoc.Replace("<!DOCTYPE System-Link >", "<!DOCTYPE System-Link SYSTEM 'SystemLinkRequest.dtd'>");
                // A request that failed to compile is logged in full and not sent; the caller
                // treats the transaction as failed.
                if(!bValid)
                {
                    String strFailedXML = Environment.NewLine + "XML Failed to compile for Row " +
                                      (iCurrRow + iRow).ToString() + Environment.NewLine;
                    dfXMLFull.WRITE(true, strFailedXML + Environment.NewLine + "Failed XML Start" + Environment.NewLine +
                         strXmlDoc + Environment.NewLine + "Failed XML End" + Environment.NewLine);
                    dfInternalDetail.WRITE(true, strFailedXML);
                }
            }
            else
            {
                // With action None, the empty document makes PostXML send nothing.
                strXmlDoc = "";
            }
            return bValid;
        }
        //--
        public string extractXMLErrorMessage(string strXML)
        {
            //--
            try
            {
                // Collects the text of every CDATA section that starts with (E), joined with no
                // separator: two sections "A" and "B" give "AB". With none found it returns
                // EM0047, and on failure the raw XML.
                string strReplWhiteSpace = ReplaceWhiteSpaces(strXML);
                string strErrStart = "<![CDATA[(E)";
                string strErrEnd = "]]>";
                string str = "";
                //--
                int iFindErrors = checkErrorsInXML(strReplWhiteSpace);
                // Whitespace was collapsed first, so a section broken across lines still matches
                // the start marker.
                int startIndex = strReplWhiteSpace.IndexOf(strErrStart);
                int endIndex = -1;
                //--
                if (iFindErrors == 1)
                {
                    endIndex = strReplWhiteSpace.IndexOf(strErrEnd, startIndex);
                    str = strReplWhiteSpace.Substring(startIndex + strErrStart.Length, endIndex - (startIndex + strErrStart.Length));
                }
                else if (iFindErrors > 1)
                {
                    for (int i = 0; i < iFindErrors; i++)
                    {
                        endIndex = strReplWhiteSpace.IndexOf(strErrEnd, startIndex);
                        str += strReplWhiteSpace.Substring(startIndex + strErrStart.Length, endIndex - (startIndex + strErrStart.Length));
                        // Each pass searches onward from the last match for the next start marker;
                        // the number of passes equals the count from checkErrorsInXML.
                        startIndex = strReplWhiteSpace.IndexOf(strErrStart, startIndex + 1);
                    }
                }
                else
                {
                    str = AppMessage.EM0047;
                }
                //--
                return str;
            }
            catch
            {
                dfInternalDetail.WRITE(true, "Extraction of XML Error Message Failed");
                return strXML;
            }
        }
        public int checkErrorsInXML(string strXML)
        {
            // Counts the error sections by their start marker, escaped for the regex.
            string strDetectRegex = @"<!\[CDATA\[\(E\)";
            int match = Regex.Matches(strXML, strDetectRegex).Count;
            return match;
        }
        public string ReplaceWhiteSpaces(string str)
        {
            // Collapses every run of whitespace to a single space.
            return Regex.Replace(str, @"\s+", " ");
        }
        //-------
        private void Form1_Load(object sender, EventArgs e)
        {
            // The title shows the assembly version, and the login panel shows the server, port and
            // environment from the settings.
            strAppTitle = "Offline Loads - Ver " + Version;
            this.Text = strAppTitle;
            lblSystem.Text = SystemLink.Default.SystemName;
            lblPortNo.Text = SystemLink.Default.PortNo;
            lblEnvironment.Text = SystemLink.Default.EnvironmentId;
        }
        private void btnMapping_Click(object sender, EventArgs e)
        {
            OpenFileDialog fileDialog = new OpenFileDialog();
            fileDialog.Filter = "XLS Files (.xls)|*.xls|XLSX Files (.xlsx)|*.xlsx|All Files (*.*)|*.*";
            // FilterIndex 3 selects the third pair, All Files. Setting the text raises
            // txtMapping_TextChanged, which checks the extension.
            fileDialog.FilterIndex = 3;
            fileDialog.Multiselect = false;
            //--
            DialogResult result = fileDialog.ShowDialog();
            if (result == DialogResult.OK) txtMapping.Text = fileDialog.FileName;
        }
        private void btnData_Click(object sender, EventArgs e)
        {
            OpenFileDialog fileDialog = new OpenFileDialog();
            fileDialog.Filter = "MDB Files (.mdb)|*.mdb|CSV Files (.csv)|*.csv|XLS Files (.xls)|*.xls|XLSX Files (.xlsx)|*.xlsx|All Files (*.*)|*.*";
            // FilterIndex 5 selects All Files. Setting the text raises txtData_TextChanged, which
            // also sets strProcessingType.
            fileDialog.FilterIndex = 5;
            fileDialog.Multiselect = false;
            //--
            DialogResult result = fileDialog.ShowDialog();
            if (result == DialogResult.OK) txtData.Text = fileDialog.FileName;
        }
        //-------
        private void btnCancel_Click(object sender, EventArgs e)
        {
            // Clearing txtData raises its handler; an empty name passes and leaves
            // strProcessingType as it was.
            txtMapping.Text = "";
            txtData.Text = "";
            txtTableName.Text = "";
            lblError.Text = "";
            lblError.ForeColor = System.Drawing.Color.Black;
            //--
            SetPanelVisible(pnlSummary, false);
        }
        public void ResetDebugFiles()
        {
            // Log files sit beside the executable, named with the day stamp, the mapping file name
            // and a suffix, such as dd_MM_yyyy_Items_XMLFull.txt. Building them truncates any
            // existing files of the same names.
            String fileId = strDateNow + "_" + getFileName(txtMapping.Text, false);
            String strDateFldr = System.IO.Path.GetDirectoryName(Application.ExecutablePath) + "\\";
            dfXMLFull = new DEBUG_FILE(fileId + "_XMLFull", strDateFldr);
            dfXMLErrors = new DEBUG_FILE(fileId + "_XMLErrors", strDateFldr);
            dfInternalDetail = new DEBUG_FILE(fileId + "_InternalDetail", strDateFldr);
            dfSuccessFailure = new DEBUG_FILE(fileId + "_SuccessFailure", strDateFldr);
        }
        private void ProcessOfflineLoad(bool bCMDCall)
        {
            // Runs the mapping file and then its numbered siblings (_2 to _9), each as a complete
            // load against the same data, stopping at the first missing one. A command-line run
            // exits at the end.
            String strPath = "";
            String strDPath = getFilePath(txtMapping.Text);
            String strFileName = getFileName(txtMapping.Text, false);
            //--
            for (int i = 1; i < 10; i++)
            {
                // Batch counters and the cached header are reset for each mapping file, so each
                // one reads the data from row 2 with fresh counts.
                iMaxTables = -1; iCurrTable = 0; iMaxRows = -1; iCurrRow = 2;
                strRowHeader = "";
                if (strFileName.StartsWith("STD_"))
                {
                    // Names starting with STD_ are looked up in Standard Mappings as .xlsx; for i
                    // = 2 the path becomes the base name with _2.xlsx.
                    if (i == 1) strPath = System.IO.Path.GetDirectoryName(Application.ExecutablePath) + "\\Standard Mappings\\" + strFileName;
                    else strPath = System.IO.Path.GetDirectoryName(Application.ExecutablePath) + "\\Standard Mappings\\" + strFileName + "_" + i.ToString();
                    strPath += ".xlsx";
                }
                else
                {
                    // Other names are looked up beside the first file: Items.xlsx, then
                    // Items_2.xlsx and so on, reusing the extension.
                    if (i == 1) strPath = strDPath + "\\" + getFileName(txtMapping.Text, true);
                    else strPath = strDPath + "\\" + strFileName + "_" + i.ToString() + "." + getFileName(txtMapping.Text, true).Split('.')[1];
                }
                //--
                if (System.IO.File.Exists(strPath))
                {
                    // The text box follows the file being run, and ResetDebugFiles reads it to
                    // name the logs for that file.
                    txtMapping.Text = strPath;
                    txtMapping.Refresh();
                    //-------
                    ResetDebugFiles();
                    //-------
                    lstMappingData = new List<MAPPING_DATA>(); lstDataEntries = new List<DATA_ENTRY>();
                    // All state from the previous mapping file is dropped, including queued
                    // audits, UPDATE rows and CSV data.
                    lstInternalErrors = new List<VALIDATION_STATUS>(); lstAudits = new List<AUDIT>(); lstUpdateRows = new List<string>();
                    dtCSVData = null;
                    //--
                    lblError.Text = "";
                    SetPanelVisible(pnlSummary, false);
                    //--
                    if ((txtMapping.Text != "" && txtData.Text != "") || (txtMapping.Text != "" && strProcessingType == Processing.DATASOURCE))
                    {
                        // A run needs both a mapping and a data file, or only a mapping in
                        // Datasource mode.
                        showSystemMessage(String.Format(AppMessage.EM0046));

                        dfInternalDetail.WRITE(true, "Validating Mapping Filename");
                        bool bContinue = ValidateMappingFileName(txtMapping.Text);

                        dfInternalDetail.WRITE(true, "Validating Data Filename");
                        // This call also sets strProcessingType again from the data file's
                        // extension.
                        if (bContinue) bContinue = ValidateDataFileName(txtData.Text);
                        //--
                        if (bContinue) showSystemMessage(String.Format(AppMessage.EM0042));
                        //--
                        dfInternalDetail.WRITE(true, "Validating Mapping Data");
                        // For Datasource this also runs the query and adds its single data entry.
                        if (bContinue) bContinue = ValidateMappingContent();

                        if (bContinue && strProcessingType != Processing.DATASOURCE) dfInternalDetail.WRITE(true, "Validating Data Sheet Data");
                        // Workbook and CSV data run in batches, each with its own login and logout
                        // session. Database and Datasource data are read and sent in one pass.
                        if (strProcessingType == Processing.EXCEL || strProcessingType == Processing.CSV)
                        {
                            // Schema.ini must be in place before the first CSV read so the header
                            // arrives as record 0.
                            if (strProcessingType == Processing.CSV) ConstructSchema(txtData.Text);
                            // Both loops also run while the counts are still -1, and they stop
                            // after one pass if the first read never set them.
                            while (iCurrTable < iMaxTables || iMaxTables == -1)
                            {
                                while (iCurrRow <= iMaxRows || iMaxRows == -1)
                                {
                                    // A fresh list per batch keeps SystemLinkUpdate to this
                                    // batch's rows, while the mappings stay shared.
                                    lstDataEntries = new List<DATA_ENTRY>();
                                    if (bContinue) bContinue = ValidateDataContent(true, iCurrTable, iCurrRow);
                                    //--
                                    if (bContinue) bContinue = SystemLinkUpdate();

                                    // With a batch size of 100 and a count of 250, batches start
                                    // at rows 2, 102 and 202, and the loop ends at 302.
                                    iCurrRow += int.Parse(SystemLink.Default.BatchSize);
                                    // The workbook connection is closed after each batch; the next
                                    // read or SetExcel call opens it again.
                                    if (strProcessingType == Processing.EXCEL) CloseExcelSheet();
                                    if (iMaxRows == -1) { break; }
                                }
                                //--
                                if (iMaxTables == -1) { break; }
                                // The next sheet starts again at its own row 2, with its own row
                                // count and header.
                                iCurrTable++; iCurrRow = 2; iMaxRows = -1; strRowHeader = "";
                            }
                        }
                        else
                        {
                            //--
                            if (bContinue && strProcessingType != Processing.DATASOURCE)
                                bContinue = ValidateDataContent();
                            //--
                            if (bContinue) bContinue = SystemLinkUpdate();
                        }
                        //------
                        CloseExcelSheet();
                        // CSV results live only in dtCSVData until the whole file is rewritten
                        // here. A run that read no CSV rows leaves the file as it is.
                        if (strProcessingType == Processing.CSV && dtCSVData != null) WriteCSV(txtData.Text, dtCSVData, ',');
                        //------
                        if (bContinue && lstInternalErrors.Count == 0) showSystemMessage(String.Format(AppMessage.EM0035));
                        else if (bContinue)
                        {
                            // Recorded warnings or errors do not fail the run, but they are all
                            // listed in the grid.
                            showSystemMessage(String.Format(AppMessage.EM0039));
                            SetPanelVisible(pnlSummary, true);
                            gvSummary.DataSource = lstInternalErrors;
                            gvSummary.Columns[0].AutoSizeMode = DataGridViewAutoSizeColumnMode.DisplayedCells;
                            gvSummary.Columns[1].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                            gvSummary.Refresh();
                        }
                        else showSystemMessage(String.Format("-I- Upload Failed"));
                    }
                    else if (txtMapping.Text == "") MessageBox.Show(AppMessage.EM0036, strAppTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    else if (txtData.Text == "") MessageBox.Show(AppMessage.EM0037, strAppTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else { break; }
            }
            // strErrorMessage holds the last message of any tag, so this box can also show success
            // text such as EM0035.
            if (bCMDCall)
            {
                if(strErrorMessage != "") MessageBox.Show(strErrorMessage, strAppTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                // A command-line run that never started a message loop exits the process directly.
                if (Application.MessageLoop) Application.Exit(); else System.Environment.Exit(0);
            }
        }
        private void btnSubmit_Click(object sender, EventArgs e)
        {
            // The run uses the paths in the text boxes. In an interactive session bCMDCall is
            // false, so the form stays open.
            ProcessOfflineLoad(bCMDCall);
        }
        //--
        private void btnLogin_Click(object sender, EventArgs e)
        {
            String strError = "";
            // These credentials serve every DB2 call and the login request of the session.
            strUsername = txtUserName.Text;
            strPassword = txtPassword.Text;
            if (testLoginInfo(ref strError))
            {
                txtUserName.Text = ""; txtPassword.Text = "";
                SetPanelVisible(pnlLoginScreen, false); SetPanelVisible(pnlUploadScreen, true);
                //--
                if (bLoginPrompt)
                {
                    bLoginPrompt = false;
                    ProcessOfflineLoad(bCMDCall);
                }
            }
            else
            {
                // A failed login leaves the panels unchanged and shows the error in red.
                lblLoginText.Text = strError; lblLoginText.ForeColor = Color.Red;
            }
        }
        private void btnClear_Click(object sender, EventArgs e)
        {
            lblLoginText.Text = "Use an XA account to log in";
            lblLoginText.ForeColor = Color.Black;
            txtUserName.Text = "";
            txtPassword.Text = "";
        }

        private void txtData_TextChanged(object sender, EventArgs e)
        {
            // The table-name box is active only for an .mdb file; for other files it is disabled
            // and cleared.
            if (ValidateDataFileName(txtData.Text))
            {
                lblError.Text = "";
                if (strProcessingType == Processing.MSDATABASE)
                {
                    txtTableName.Enabled = true; txtTableName.ReadOnly = false;
                    txtTableName.BackColor = Color.White;
                }
                else
                {
                    txtTableName.Enabled = false; txtTableName.ReadOnly = true;
                    txtTableName.Text = "";
                    txtTableName.BackColor = System.Drawing.SystemColors.Control;
                }
            }
        }

        private void txtMapping_TextChanged(object sender, EventArgs e)
        {
            // A valid mapping name clears the message label; an invalid one has already been
            // recorded by the check.
            if (ValidateMappingFileName(txtMapping.Text))
            {
                lblError.Text = "";
            }
        }
        private void rbFile_CheckedChanged(object sender, EventArgs e)
        {
            // Choosing File enables the data file box and resets the mode to Excel. Picking a file
            // then sets the real mode from its extension.
            if (rbFile.Checked == true)
            {
                //--
                txtData.Enabled = true; txtData.ReadOnly = false;
                txtData.Text = "";
                txtData.BackColor = Color.White;
                btnData.Enabled = true;
                //--
                txtTableName.Enabled = true; txtTableName.ReadOnly = false;
                txtTableName.Text = "";
                txtTableName.BackColor = System.Drawing.SystemColors.Control;
                //--
                strProcessingType = Processing.EXCEL;
            }
        }

        private void rbDataSource_CheckedChanged(object sender, EventArgs e)
        {
            // Choosing DataSource disables the data inputs; the query on the first mapping sheet
            // provides the data.
            if (rbDataSource.Checked == true)
            {
                //--
                txtData.Enabled = false; txtData.ReadOnly = true; txtData.Text = "";
                txtData.BackColor = System.Drawing.SystemColors.Control;
                btnData.Enabled = false;
                //--
                txtTableName.Enabled = false; txtTableName.ReadOnly = true;
                txtTableName.Text = "";
                txtTableName.BackColor = System.Drawing.SystemColors.Control;
                //--
                strProcessingType = Processing.DATASOURCE;
            }
        }
        //-------
        protected override void Dispose(bool disposing)
        {
            // Disposes the designer container when the form is disposed.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Builds the two full-size panels, login and upload, in the same place. The upload panel
        /// and the summary grid start hidden, and the handlers are wired here.
        /// </summary>
        private void InitializeComponent()
        {
            this.pnlLoginScreen = new System.Windows.Forms.Panel();
            this.lblEnvironment = new System.Windows.Forms.Label();
            this.lblPortNo = new System.Windows.Forms.Label();
            this.lblSystem = new System.Windows.Forms.Label();
            this.lblEnvironmentIdText = new System.Windows.Forms.Label();
            this.lblPortNoText = new System.Windows.Forms.Label();
            this.lblSystemText = new System.Windows.Forms.Label();
            this.btnClear = new System.Windows.Forms.Button();
            this.btnLogin = new System.Windows.Forms.Button();
            this.txtPassword = new System.Windows.Forms.TextBox();
            this.lblPassword = new System.Windows.Forms.Label();
            this.txtUserName = new System.Windows.Forms.TextBox();
            this.lblUserName = new System.Windows.Forms.Label();
            this.lblLoginText = new System.Windows.Forms.Label();
            this.pnlUploadScreen = new System.Windows.Forms.Panel();
            this.rbDataSource = new System.Windows.Forms.RadioButton();
            this.rbFile = new System.Windows.Forms.RadioButton();
            this.lblMapping = new System.Windows.Forms.Label();
            this.lblData = new System.Windows.Forms.Label();
            this.btnMapping = new System.Windows.Forms.Button();
            this.btnData = new System.Windows.Forms.Button();
            this.btnSubmit = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.txtMapping = new System.Windows.Forms.TextBox();
            this.txtData = new System.Windows.Forms.TextBox();
            this.pnlSummary = new System.Windows.Forms.Panel();
            this.gvSummary = new System.Windows.Forms.DataGridView();
            this.lblError = new System.Windows.Forms.Label();
            this.txtTableName = new System.Windows.Forms.TextBox();
            this.lblTableName = new System.Windows.Forms.Label();
            this.pnlLoginScreen.SuspendLayout();
            this.pnlUploadScreen.SuspendLayout();
            this.pnlSummary.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gvSummary)).BeginInit();
            this.SuspendLayout();
            // 
            // pnlLoginScreen
            // 
            this.pnlLoginScreen.AutoSize = true;
            this.pnlLoginScreen.Controls.Add(this.lblEnvironment);
            this.pnlLoginScreen.Controls.Add(this.lblPortNo);
            this.pnlLoginScreen.Controls.Add(this.lblSystem);
            this.pnlLoginScreen.Controls.Add(this.lblEnvironmentIdText);
            this.pnlLoginScreen.Controls.Add(this.lblPortNoText);
            this.pnlLoginScreen.Controls.Add(this.lblSystemText);
            this.pnlLoginScreen.Controls.Add(this.btnClear);
            this.pnlLoginScreen.Controls.Add(this.btnLogin);
            this.pnlLoginScreen.Controls.Add(this.txtPassword);
            this.pnlLoginScreen.Controls.Add(this.lblPassword);
            this.pnlLoginScreen.Controls.Add(this.txtUserName);
            this.pnlLoginScreen.Controls.Add(this.lblUserName);
            this.pnlLoginScreen.Controls.Add(this.lblLoginText);
            this.pnlLoginScreen.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlLoginScreen.Location = new System.Drawing.Point(0, 0);
            this.pnlLoginScreen.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.pnlLoginScreen.Name = "pnlLoginScreen";
            this.pnlLoginScreen.Size = new System.Drawing.Size(484, 261);
            this.pnlLoginScreen.TabIndex = 8;
            // 
            // lblEnvironment
            // 
            this.lblEnvironment.AutoSize = true;
            this.lblEnvironment.Location = new System.Drawing.Point(141, 76);
            this.lblEnvironment.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lblEnvironment.Name = "lblEnvironment";
            this.lblEnvironment.Size = new System.Drawing.Size(0, 13);
            this.lblEnvironment.TabIndex = 12;
            // 
            // lblPortNo
            // 
            this.lblPortNo.AutoSize = true;
            this.lblPortNo.Location = new System.Drawing.Point(141, 58);
            this.lblPortNo.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lblPortNo.Name = "lblPortNo";
            this.lblPortNo.Size = new System.Drawing.Size(0, 13);
            this.lblPortNo.TabIndex = 11;
            // 
            // lblSystem
            // 
            this.lblSystem.AutoSize = true;
            this.lblSystem.Location = new System.Drawing.Point(141, 40);
            this.lblSystem.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lblSystem.Name = "lblSystem";
            this.lblSystem.Size = new System.Drawing.Size(0, 13);
            this.lblSystem.TabIndex = 10;
            // 
            // lblEnvironmentIdText
            // 
            this.lblEnvironmentIdText.AutoSize = true;
            this.lblEnvironmentIdText.Location = new System.Drawing.Point(74, 76);
            this.lblEnvironmentIdText.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lblEnvironmentIdText.Name = "lblEnvironmentIdText";
            this.lblEnvironmentIdText.Size = new System.Drawing.Size(69, 13);
            this.lblEnvironmentIdText.TabIndex = 9;
            this.lblEnvironmentIdText.Text = "Environment:";
            // 
            // lblPortNoText
            // 
            this.lblPortNoText.AutoSize = true;
            this.lblPortNoText.Location = new System.Drawing.Point(92, 58);
            this.lblPortNoText.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lblPortNoText.Name = "lblPortNoText";
            this.lblPortNoText.Size = new System.Drawing.Size(46, 13);
            this.lblPortNoText.TabIndex = 8;
            this.lblPortNoText.Text = "Port No:";
            // 
            // lblSystemText
            // 
            this.lblSystemText.AutoSize = true;
            this.lblSystemText.Location = new System.Drawing.Point(93, 40);
            this.lblSystemText.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lblSystemText.Name = "lblSystemText";
            this.lblSystemText.Size = new System.Drawing.Size(44, 13);
            this.lblSystemText.TabIndex = 7;
            this.lblSystemText.Text = "System:";
            // 
            // btnClear
            // 
            this.btnClear.Location = new System.Drawing.Point(236, 150);
            this.btnClear.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.btnClear.Name = "btnClear";
            this.btnClear.Size = new System.Drawing.Size(56, 23);
            this.btnClear.TabIndex = 6;
            this.btnClear.Text = "Clear";
            this.btnClear.UseVisualStyleBackColor = true;
            this.btnClear.Click += new System.EventHandler(this.btnClear_Click);
            // 
            // btnLogin
            // 
            this.btnLogin.Location = new System.Drawing.Point(164, 150);
            this.btnLogin.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.btnLogin.Name = "btnLogin";
            this.btnLogin.Size = new System.Drawing.Size(56, 23);
            this.btnLogin.TabIndex = 5;
            this.btnLogin.Text = "Login";
            this.btnLogin.UseVisualStyleBackColor = true;
            this.btnLogin.Click += new System.EventHandler(this.btnLogin_Click);
            // 
            // txtPassword
            // 
            this.txtPassword.Location = new System.Drawing.Point(143, 128);
            this.txtPassword.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.txtPassword.Name = "txtPassword";
            this.txtPassword.PasswordChar = '*';
            this.txtPassword.Size = new System.Drawing.Size(245, 20);
            this.txtPassword.TabIndex = 4;
            // 
            // lblPassword
            // 
            this.lblPassword.AutoSize = true;
            this.lblPassword.Location = new System.Drawing.Point(82, 130);
            this.lblPassword.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lblPassword.Name = "lblPassword";
            this.lblPassword.Size = new System.Drawing.Size(56, 13);
            this.lblPassword.TabIndex = 3;
            this.lblPassword.Text = "Password:";
            // 
            // txtUserName
            // 
            this.txtUserName.Location = new System.Drawing.Point(143, 102);
            this.txtUserName.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.txtUserName.Name = "txtUserName";
            this.txtUserName.Size = new System.Drawing.Size(245, 20);
            this.txtUserName.TabIndex = 2;
            // 
            // lblUserName
            // 
            this.lblUserName.AutoSize = true;
            this.lblUserName.Location = new System.Drawing.Point(79, 104);
            this.lblUserName.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lblUserName.Name = "lblUserName";
            this.lblUserName.Size = new System.Drawing.Size(58, 13);
            this.lblUserName.TabIndex = 1;
            this.lblUserName.Text = "Username:";
            // 
            // lblLoginText
            // 
            this.lblLoginText.AutoSize = true;
            this.lblLoginText.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblLoginText.Location = new System.Drawing.Point(9, 7);
            this.lblLoginText.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lblLoginText.Name = "lblLoginText";
            this.lblLoginText.Size = new System.Drawing.Size(140, 13);
            this.lblLoginText.TabIndex = 0;
            this.lblLoginText.Text = "Use an XA account to log in";
            // 
            // pnlUploadScreen
            // 
            this.pnlUploadScreen.AutoSize = true;
            this.pnlUploadScreen.Controls.Add(this.rbDataSource);
            this.pnlUploadScreen.Controls.Add(this.rbFile);
            this.pnlUploadScreen.Controls.Add(this.lblMapping);
            this.pnlUploadScreen.Controls.Add(this.lblData);
            this.pnlUploadScreen.Controls.Add(this.btnMapping);
            this.pnlUploadScreen.Controls.Add(this.btnData);
            this.pnlUploadScreen.Controls.Add(this.btnSubmit);
            this.pnlUploadScreen.Controls.Add(this.btnCancel);
            this.pnlUploadScreen.Controls.Add(this.txtMapping);
            this.pnlUploadScreen.Controls.Add(this.txtData);
            this.pnlUploadScreen.Controls.Add(this.pnlSummary);
            this.pnlUploadScreen.Controls.Add(this.lblError);
            this.pnlUploadScreen.Controls.Add(this.txtTableName);
            this.pnlUploadScreen.Controls.Add(this.lblTableName);
            this.pnlUploadScreen.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlUploadScreen.Location = new System.Drawing.Point(0, 0);
            this.pnlUploadScreen.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.pnlUploadScreen.Name = "pnlUploadScreen";
            this.pnlUploadScreen.Size = new System.Drawing.Size(484, 261);
            this.pnlUploadScreen.TabIndex = 8;
            this.pnlUploadScreen.Visible = false;
            // 
            // rbDataSource
            // 
            this.rbDataSource.AutoSize = true;
            this.rbDataSource.Location = new System.Drawing.Point(50, 24);
            this.rbDataSource.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.rbDataSource.Name = "rbDataSource";
            this.rbDataSource.Size = new System.Drawing.Size(82, 17);
            this.rbDataSource.TabIndex = 13;
            this.rbDataSource.TabStop = true;
            this.rbDataSource.Text = "DataSource";
            this.rbDataSource.UseVisualStyleBackColor = true;
            this.rbDataSource.CheckedChanged += new System.EventHandler(this.rbDataSource_CheckedChanged);
            // 
            // rbFile
            // 
            this.rbFile.AutoSize = true;
            this.rbFile.Checked = true;
            this.rbFile.Location = new System.Drawing.Point(8, 24);
            this.rbFile.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.rbFile.Name = "rbFile";
            this.rbFile.Size = new System.Drawing.Size(41, 17);
            this.rbFile.TabIndex = 12;
            this.rbFile.TabStop = true;
            this.rbFile.Text = "File";
            this.rbFile.UseVisualStyleBackColor = true;
            this.rbFile.CheckedChanged += new System.EventHandler(this.rbFile_CheckedChanged);
            // 
            // lblMapping
            // 
            this.lblMapping.AutoSize = true;
            this.lblMapping.Location = new System.Drawing.Point(7, 44);
            this.lblMapping.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lblMapping.Name = "lblMapping";
            this.lblMapping.Size = new System.Drawing.Size(116, 13);
            this.lblMapping.TabIndex = 4;
            this.lblMapping.Text = "Mapping Spread Sheet";
            // 
            // lblData
            // 
            this.lblData.AutoSize = true;
            this.lblData.Location = new System.Drawing.Point(7, 80);
            this.lblData.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lblData.Name = "lblData";
            this.lblData.Size = new System.Drawing.Size(98, 13);
            this.lblData.TabIndex = 7;
            this.lblData.Text = "Data Spread Sheet";
            // 
            // btnMapping
            // 
            this.btnMapping.Location = new System.Drawing.Point(407, 58);
            this.btnMapping.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.btnMapping.Name = "btnMapping";
            this.btnMapping.Size = new System.Drawing.Size(65, 19);
            this.btnMapping.TabIndex = 0;
            this.btnMapping.Text = "Browse...";
            this.btnMapping.UseVisualStyleBackColor = true;
            this.btnMapping.Click += new System.EventHandler(this.btnMapping_Click);
            // 
            // btnData
            // 
            this.btnData.Location = new System.Drawing.Point(407, 95);
            this.btnData.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.btnData.Name = "btnData";
            this.btnData.Size = new System.Drawing.Size(65, 19);
            this.btnData.TabIndex = 2;
            this.btnData.Text = "Browse...";
            this.btnData.UseVisualStyleBackColor = true;
            this.btnData.Click += new System.EventHandler(this.btnData_Click);
            // 
            // btnSubmit
            // 
            this.btnSubmit.Location = new System.Drawing.Point(185, 153);
            this.btnSubmit.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.btnSubmit.Name = "btnSubmit";
            this.btnSubmit.Size = new System.Drawing.Size(56, 19);
            this.btnSubmit.TabIndex = 5;
            this.btnSubmit.Text = "Submit";
            this.btnSubmit.UseVisualStyleBackColor = true;
            this.btnSubmit.Click += new System.EventHandler(this.btnSubmit_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(246, 153);
            this.btnCancel.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(56, 19);
            this.btnCancel.TabIndex = 6;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // txtMapping
            // 
            this.txtMapping.BackColor = System.Drawing.Color.White;
            this.txtMapping.Location = new System.Drawing.Point(9, 58);
            this.txtMapping.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.txtMapping.Name = "txtMapping";
            this.txtMapping.ReadOnly = true;
            this.txtMapping.Size = new System.Drawing.Size(395, 20);
            this.txtMapping.TabIndex = 1;
            this.txtMapping.TextChanged += new System.EventHandler(this.txtMapping_TextChanged);
            // 
            // txtData
            // 
            this.txtData.BackColor = System.Drawing.Color.White;
            this.txtData.Location = new System.Drawing.Point(9, 95);
            this.txtData.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.txtData.Name = "txtData";
            this.txtData.ReadOnly = true;
            this.txtData.Size = new System.Drawing.Size(395, 20);
            this.txtData.TabIndex = 3;
            this.txtData.TextChanged += new System.EventHandler(this.txtData_TextChanged);
            // 
            // pnlSummary
            // 
            this.pnlSummary.AutoSize = true;
            this.pnlSummary.Controls.Add(this.gvSummary);
            this.pnlSummary.Location = new System.Drawing.Point(9, 176);
            this.pnlSummary.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.pnlSummary.Name = "pnlSummary";
            this.pnlSummary.Size = new System.Drawing.Size(468, 150);
            this.pnlSummary.TabIndex = 8;
            this.pnlSummary.Visible = false;
            // 
            // gvSummary
            // 
            this.gvSummary.AllowUserToAddRows = false;
            this.gvSummary.AllowUserToDeleteRows = false;
            this.gvSummary.AllowUserToResizeColumns = false;
            this.gvSummary.AllowUserToResizeRows = false;
            this.gvSummary.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.gvSummary.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
            this.gvSummary.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.gvSummary.ColumnHeadersVisible = false;
            this.gvSummary.Location = new System.Drawing.Point(2, 3);
            this.gvSummary.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.gvSummary.Name = "gvSummary";
            this.gvSummary.ReadOnly = true;
            this.gvSummary.RowHeadersVisible = false;
            this.gvSummary.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.gvSummary.RowTemplate.Height = 24;
            this.gvSummary.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.gvSummary.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.gvSummary.Size = new System.Drawing.Size(464, 138);
            this.gvSummary.TabIndex = 0;
            // 
            // lblError
            // 
            this.lblError.AutoSize = true;
            this.lblError.Location = new System.Drawing.Point(7, 7);
            this.lblError.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lblError.Name = "lblError";
            this.lblError.Size = new System.Drawing.Size(0, 13);
            this.lblError.TabIndex = 9;
            this.lblError.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // txtTableName
            // 
            this.txtTableName.BackColor = System.Drawing.SystemColors.Control;
            this.txtTableName.Enabled = false;
            this.txtTableName.Location = new System.Drawing.Point(9, 132);
            this.txtTableName.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.txtTableName.Name = "txtTableName";
            this.txtTableName.ReadOnly = true;
            this.txtTableName.Size = new System.Drawing.Size(395, 20);
            this.txtTableName.TabIndex = 10;
            // 
            // lblTableName
            // 
            this.lblTableName.AutoSize = true;
            this.lblTableName.Location = new System.Drawing.Point(7, 117);
            this.lblTableName.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lblTableName.Name = "lblTableName";
            this.lblTableName.Size = new System.Drawing.Size(70, 13);
            this.lblTableName.TabIndex = 11;
            this.lblTableName.Text = "Table Names";
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.ClientSize = new System.Drawing.Size(484, 261);
            this.Controls.Add(this.pnlLoginScreen);
            this.Controls.Add(this.pnlUploadScreen);
            this.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.Name = "Form1";
            this.Text = "Offline Load";
            this.Load += new System.EventHandler(this.Form1_Load);
            this.pnlLoginScreen.ResumeLayout(false);
            this.pnlLoginScreen.PerformLayout();
            this.pnlUploadScreen.ResumeLayout(false);
            this.pnlUploadScreen.PerformLayout();
            this.pnlSummary.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gvSummary)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
