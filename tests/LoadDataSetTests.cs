/*
 * Tests the data sets of LoadDataSet.Instance against the database that DatabaseFixture rebuilds
 * and resets. Each test seeds only the tables it needs through Insert, calls one data set with a
 * parameter string, and compares columns of the returned rows using Col, Row and List. Most
 * parameter strings are comma-separated Field[op]value items, as the GetWhereClauseByString test
 * shows. Some data sets take SQL conditions, a plain value, or positional fields instead. xUnit
 * builds a new instance of the class for each test, so the constructor's Reset runs before every
 * test, while the one shared fixture keeps the schema.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SoldeVex.PriveBex.Data.Core;
using SoldeVex.PriveBex.Data.Element;
using SoldeVex.PriveBex.Extensions.Data.Element.Rec;
using Xunit;
using static DatabaseFixture;

/// <summary>
/// IClassFixture makes xUnit create one DatabaseFixture for all tests here, so the schema is built
/// once and its empty copy is made once.
/// </summary>
public class LoadDataSetTests : IClassFixture<DatabaseFixture>
{
    /// <summary>
    /// Validity bounds used as StartDate and EndDate in the seeds, so that those rows count as
    /// current for every date the tests pass; E003 alone gets an earlier end in SeedEmployees.
    /// </summary>
    private const string B = "20000101", E = "99991231";
    private static LoadDataSet Data => LoadDataSet.Instance;

    /// <summary>
    /// Each test gets a new instance, so this reset runs before every test; without it, rows left
    /// by earlier tests would change counts such as PDSINBOXCOUNT's.
    /// </summary>
    public LoadDataSetTests(DatabaseFixture database)
    {
        database.Reset();
    }

    /// <summary>The column's values as text (null for NULL), sorted unless the data set orders its rows.</summary>
    private static string[] Col(IEnumerable<Dictionary<string, object>> rows, string column, bool sort = true)
    {
        // DBNull becomes null so a test can expect null, as for F2's FunctionCode. Invariant
        // conversion makes decimals print with a dot, for example 30.3 for the F2 totals.
        var values = rows.Select(r => r[column] is DBNull ? null : Convert.ToString(r[column], CultureInfo.InvariantCulture));
        // An ordinal sort makes the order fixed when only the set of values is checked; for
        // example "Independence" sorts before "New Year". Tests pass sort false where the data
        // set's own order is part of the expectation.
        return (sort ? values.OrderBy(v => v, StringComparer.Ordinal) : values).ToArray();
    }

    /// <summary>
    /// Single throws on no match or on several matches, so each lookup also asserts that the row
    /// exists exactly once. ToString turns DBNull into an empty string, which is why the
    /// expectations below hold "" for missing values.
    /// </summary>
    private static Dictionary<string, object> Row(IEnumerable<Dictionary<string, object>> rows, string column, string value) =>
        rows.Single(r => r[column].ToString() == value);

    /// <summary>
    /// Splitting keeps empty items, so ",SELECT 1" gives an empty string followed by "SELECT 1".
    /// </summary>
    private static string[] List(string values) => values.Split(',');

    /// <summary>
    /// Seeds three employees of company C01; E001 and E002 are in payroll group PG1 and E003 in
    /// PG2, and E003's header validity ends early, which leaves E003 out of the "current" lists.
    /// </summary>
    private static void SeedEmployees()
    {
        // Insert takes the values row after row, so 15 values over 5 columns make 3 rows.
        Insert("PHRPA0001", "EmployeeID,ExternalID,FullName,StartDate,EndDate",
            "E001", "X1", "Ann Lee", B, E, "E002", "X2", "Bo Tan", B, E, "E003", "X3", "Cy Old", B, "20001231");
        Insert("PHRPA0002", "EmployeeID,StartDate,EndDate,CompanyID,EmployeeArea,EmployeeOffice,PayrollGroup,Position,Job,EmployeeStatus",
            "E001", B, E, "C01", "A1", "O1", "PG1", "P1", "J1", "01", "E002", B, E, "C01", "A2", "O2", "PG1", "P2", "J2", "01",
            "E003", B, E, "C01", "A1", "O1", "PG2", "P3", "J1", "01");
        Insert("PHRPA0015", "EmployeeID", "E001", "E002", "E003");
    }

    private static void SeedFields()
    {
        // Seeds field metadata for TBL, where F2 has the lower Sequence and so comes before F1. F3
        // belongs to OTH and must not appear for TBL. F1's DefaultValue FN1 is what PDSDOCFIELD
        // joins to PCMFUNC.
        Insert("SDATATABLEFIELD", "TableName,FieldName,DataRef,Sequence,SeqNum,DefaultValue",
            "TBL", "F1", "R1", 2, 2, "FN1", "TBL", "F2", "R2", 1, 1, null, "OTH", "F3", "R1", 1, 1, null);
        // Only reference R1 has texts, in two languages. F2's R2 has none, so the tests expect its
        // HeaderTitle to fall back to the field name F2.
        Insert("SDATAFIELDREFTXT", "FieldName,LangId,HeaderTitle,ScreenCaption", "R1", "EN", "Field One", "Caption One", "R1", "ID", "Kolom", "Kolom");
    }

    /// <summary>
    /// Seeds user u1 with token tok1 for employee E001, whose payroll attributes are T1, A1, K1 and
    /// G1. PCMEPMDCONSUB assigns W1 to W4 to PHRPA0004 and W5 and W6 to PHRPA0005.
    /// </summary>
    private static void SeedWageTypes()
    {
        Insert("SUSER", "UserName,EmployeeID,Token", "u1", "E001", "tok1");
        Insert("PHRRC0003", "EmployeeID,StartDate,EndDate,PayrollType,PayrollArea,PayrollClass,PayrollGrade", "E001", B, E, "T1", "A1", "K1", "G1");
        Insert("PCMEPMDCONSUB", "TableName,MdSub", "PHRPA0004", "W1", "PHRPA0004", "W2", "PHRPA0004", "W3", "PHRPA0004", "W4", "PHRPA0005", "W5", "PHRPA0005", "W6");
        // W4 has IsActive "0", which is why PDSRC0007 is expected to list only W1, W2 and W3.
        Insert("PHRPYCU0300", "WageTypeDefinition,WTDefinitionDesc,Valuation,IsActive,StartDate,EndDate",
            "W1", "Basic", "I1", "1", B, E, "W2", "Meal", "I2", "1", B, E, "W3", "Bonus", "I3", "1", B, E,
            "W4", "Old", "I1", "0", B, E, "W5", "Overtime", "I1", "1", B, E, "W6", "Shift", "I3", "1", B, E);
        // Fixed amounts exist only for W1 (100 IDR) and W5 (300), so W3 and W6 are expected with
        // amount 0.
        Insert("PHRPYCU0303", "WageType,StartDate,EndDate,Amount,Currency", "W1", B, E, 100, "IDR", "W5", B, E, 300, "IDR");
        // W2 has two graded rows. The first matches E001's T1, K1 and G1 with area "*", giving 200
        // USD. The second has type T2, does not match, and its 999 EUR must not appear.
        Insert("PHRPYCU0304", "WageType,StartDate,EndDate,PayrollType,PayrollArea,PayrollClass,PayrollGrade,Amount,Currency",
            "W2", B, E, "T1", "*", "K1", "G1", 200, "USD", "W2", B, E, "T2", "A1", "K1", "G1", 999, "EUR");
    }

    /// <summary>
    /// Seeds finance documents F1 to F4, sales orders S1 to S3 and delivery L1, linked through
    /// trans types. F3 belongs to company C02 and F4 has DocStatus "0".
    /// </summary>
    private static void SeedDocuments()
    {
        Insert("PTRFINANCEHEAD", "DocType,DocNo,DocDate,DocStatus,CompanyID,BusinessUnit,ExternalID,Description,PostingDate,CreateDate",
            "JV", "F1", "20261201", "1", "C01", "BU1", "XF1", "Journal 1", "20261202", "20261201080000",
            "JV", "F2", "20261203", "1", "C01", "BU1", "XF2", "Journal 2", "20261204", "20261203080000",
            "JV", "F3", "20261210", "1", "C02", "BU1", "XF3", "Journal 3", "20261211", "20261210080000",
            "JV", "F4", "20261210", "0", "C01", "BU1", "XF4", "Draft", "20261211", "20261210080000");
        // Totals worked from these items: F1 debit 100+0=100 and credit 0+100=100; F2 three items
        // of 10.10 give 30.3 on each side. F3 has one item with status "2".
        Insert("PTRFINANCEITEM", "DocNo,HeaderSequence,ItemStatus,AmountDebet,AmountCredit",
            "F1", 1, "0", 100, 0, "F1", 2, "1", 0, 100, "F2", 1, "0", 10.10, 10.10, "F2", 2, "0", 10.10, 10.10, "F2", 3, "0", 10.10, 10.10, "F3", 1, "2", 10, 10);
        Insert("PTRSALESHEADER", "DocType,DocNo,DocDate,DocStatus,CompanyID,BusinessUnit,ExternalID,CustPONumber,InvoiceNumber,TransTypeRef,DocTypeRef,Description",
            "SO", "S1", "20261205", "3", "C01", "BU2", "XS1", "PO1", "INV1", "FIN", "JV", "Sale 1",
            "SO", "S2", "20261206", "3", "C01", "BU2", "XS2", "PO2", "INV2", "FIN", "JV", "Sale 2",
            "SO", "S3", "20261207", "3", "C01", "BU2", "XS3", "PO3", "INV3", "FIN", "JV", "Sale 3");
        // Open terms (Status "0") exist for S1 item 10 and S2 item 10; S3's only term has status
        // "1". This is why S3 drops out of the payment-term data sets.
        Insert("PTRSALESPAYTERM", "DocNo,DocItemID,Description,Status",
            "S1", "10", "Down payment", "0", "S1", "20", "Settlement", "1", "S2", "10", "Full payment", "0", "S3", "10", "Paid", "1");
        // L1 has no CompanyID or BusinessUnit, so those columns are NULL; PDSDOCREF is expected to
        // show "0" for L1's CompanyID, while the reminder data sets return DBNull.
        Insert("PTRDELIVERYHEAD", "DocType,DocNo,DocDate,DocStatus,ExternalID", "DO", "L1", "20261208", "3", "XL1");
        Insert("PCMBSTRANSHEADER", "TransType,TableName", "FIN", "PTRFINANCEHEAD", "SLS", "PTRSALESHEADER", "DLVR", "PTRDELIVERYHEAD");
        // Document type PV of trans type PAY refers to three targets: finance JV, sales SO and
        // delivery DO. PCMBSTRANSHEADER on the line above maps each trans type to its header
        // table.
        Insert("PCMBSDOCREF", "TransType,DocType,TransTypeRef,DocTypeRef", "PAY", "PV", "FIN", "JV", "PAY", "PV", "SLS", "SO", "PAY", "PV", "DLVR", "DO");
        Insert("PCMBSDOCSTATUS", "DocStatus,Description", "1", "Posted");
        Insert("PCMBSLOGDOCSTATUS", "DocStatus,Description", "3", "Released");
        Insert("PTRALLOCATION", "DocNo,ItemStatus", "S1", "1");
    }

    private static void SeedDelegates()
    {
        // Builds a hierarchy. S0 has no supervisor and S1 reports to S0. H3 and H4 are level 03
        // heads under S1, H5 is a level 03 head under S2, H6 is level 04 under S1, and N1 is not a
        // head.
        Insert("PCMEPOMRECAP", "EmployeeID,FullName,isHead,UnitLevel,DirectSupervisor1",
            "S0", "Chief", "1", "00", "", "S1", "Sup", "1", "01", "S0", "H3", "Head Three", "1", "03", "S1", "H4", "Head Four", "1", "03", "S1",
            "H5", "Head Five", "1", "03", "S2", "H6", "Head Six", "1", "04", "S1", "N1", "Staff", "0", "03", "S1");
    }

    private static void SeedSessions()
    {
        // O1 has two sessions on day 1 and one each on days 2 and 3, each day on its own date; O2
        // has one session, which O1 queries must not return.
        Insert("PHROM0037", "ObjectID,StartDate,EndDate,SessionDay,SessionSequence,Date,StartTime",
            "O1", B, E, 1, 1, "20260105", "0800", "O1", B, E, 1, 2, "20260105", "1000", "O1", B, E, 2, 1, "20260106", "0800",
            "O1", B, E, 3, 1, "20260107", "0800", "O2", B, E, 1, 1, "20260105", "0800");
    }

    // One test a data set.

    [Fact]
    public void DataSetStructureWF_lists_the_process_fields_with_their_texts_in_sequence()
    {
        SeedFields();
        Insert("PCMWFDEFBIZDATA", "BizProcessID,TaskID,TableReference,FieldID", "BP1", "T1", "TBL", "F1", "BP1", "T1", "TBL", "F2", "BP2", "T1", "TBL", "F1");
        Insert("PCMWFDEFTABLEBODY", "BizProcessID,BizFlowID,TableName", "BP1", "FL1", "TBL", "BP2", "FL2", "TBL");
        // This data set takes SQL conditions rather than bracket items. BP2's row for F1 must not
        // show, and F2 still comes first by Sequence.
        var rows = Data.DataSetStructureWF("ref.LangId = 'EN',BizProcessID = 'BP1'");
        Assert.Equal(List("F2,F1"), Col(rows, "FieldName", false));
        Assert.Equal(List("F2,Field One"), Col(rows, "HeaderTitle", false));
        Assert.Equal(List("F2,Caption One"), Col(rows, "ScreenCaption", false));
    }

    [Fact]
    public void PDSLVDELEGATE_gives_a_head_the_other_heads_of_the_level_and_the_supervisor()
    {
        SeedDelegates();
        // H3's delegates are traced from SeedDelegates: H4 is the other head at level 03 under the
        // same supervisor, and S1 is the supervisor. H5 (other supervisor), H6 (other level) and
        // N1 (not a head) are excluded.
        var rows = Data.PDSLVDELEGATE("EmployeeID[=]H3");
        Assert.Equal(List("H4,S1"), Col(rows, "DelegateID"));
        Assert.Equal(List("Head Four,Sup"), Col(rows, "DelegateName"));
    }

    [Fact]
    public void PDSDATATABLEFIELD_lists_the_fields_of_the_table_by_number()
    {
        SeedFields();
        // The parameter is the bare table name, not a bracket item.
        Assert.Equal(List("F2,F1"), Col(Data.PDSDATATABLEFIELD("TBL"), "FieldName", false));
    }

    [Fact]
    public void PDSRC0007_values_the_wage_types_of_PHRPA0004()
    {
        SeedWageTypes();
        var rows = Data.PDSRC0007("Token[=]tok1,Date[=]20261214,EmployeeID[=]E001");
        Assert.Equal(List("W1,W2,W3"), Col(rows, "WageType"));
        // W1 takes its fixed 100, W2 takes the matching graded 200, and W3 has no amount row so it
        // gets 0 and an empty currency.
        Assert.Equal(new[] { "100", "200", "0" }, new[] { "W1", "W2", "W3" }.Select(w => Row(rows, "WageType", w)["Amount"].ToString()));
        Assert.Equal(new[] { "IDR", "USD", "" }, new[] { "W1", "W2", "W3" }.Select(w => Row(rows, "WageType", w)["Currency"].ToString()));
    }

    [Fact]
    public void PDSRC0014_values_the_wage_types_of_PHRPA0005()
    {
        SeedWageTypes();
        var rows = Data.PDSRC0014("Token[=]tok1,Date[=]20261214,EmployeeID[=]E001");
        Assert.Equal(List("W5,W6"), Col(rows, "WageType"));
        Assert.Equal(List("300,0"), new[] { "W5", "W6" }.Select(w => Row(rows, "WageType", w)["Amount"].ToString()));
    }

    [Fact]
    public void PDSINBOXCOUNT_counts_the_open_tasks_of_the_user_position_and_groups()
    {
        SeedEmployees();
        Insert("SUSER", "UserName,EmployeeID,Token", "u1", "E001", "tok1");
        Insert("PCMWFCUSTGRUPAPPR", "EmployeeID,RoleID", "E001", "G1");
        // Counted for E001 via u1: R1 by user, R2 by employee with IsExecute NULL, R3 by E001's
        // position P1, and R4 by E001's group G1, giving 4. R5 and R7 are executed, and R6 is
        // group G2, which E001 does not have.
        Insert("PCMWFRUNPIC", "RegID,PICUser,PICEmpID,PICPosition,PICGroup,IsExecute",
            "R1", "u1", "", "", "", "0", "R2", "", "E001", "", "", null, "R3", "", "", "P1", "", "0",
            "R4", "", "", "", "G1", "0", "R5", "u1", "", "", "", "1", "R6", "", "", "", "G2", "0", "R7", "", "", "", "G1", "1");
        Assert.Equal(List("4"), Col(Data.PDSINBOXCOUNT("Token[=]tok1"), "CountInbox"));
    }

    [Fact]
    public void PDSEMPATTENDE_lists_the_current_employees_with_their_bookings()
    {
        SeedEmployees();
        Insert("PHROM0036", "EmployeeID,ObjectID,ObjectClass", "E001", "O10", "S", "E002", "O20", "S", "E003", "O30", "S");
        var rows = Data.PDSEMPATTENDE("CompanyID[=]C01");
        // E003 is no longer current and is left out; the first column is EmployeeID, ExternalID
        // and FullName joined without separators.
        Assert.Equal(List("E001X1Ann Lee,E002X2Bo Tan"), Col(rows, "EmpIDExternalIDFullName", false));
        Assert.Equal(List("O10,O20"), Col(rows, "ObjectID", false));
    }

    [Fact]
    public void MAXHEADERSEQ_gives_the_highest_header_sequence_of_the_document()
    {
        SeedDocuments();
        // F1's items have header sequences 1 and 2, so the maximum is 2.
        Assert.Equal(List("2"), Col(Data.MAXHEADERSEQ("TableName[=]PTRFINANCEITEM,DocNo[=]F1"), "HeaderSequence"));
    }

    [Fact]
    public void GetAppLookUpQuickSearch_lists_the_applicants_not_yet_employed()
    {
        Insert("PHRRC0001", "EmployeeID,ExternalID,FullName,StartDate,EndDate", "A1", "XA", "App One", B, E, "A2", "XB", "App Two", B, E, "A3", "XC", "Hired", B, E);
        Insert("PHRRC0002", "EmployeeID,StartDate,EndDate,ApplicantStatus,CompanyID", "A1", B, E, "01", "C01", "A2", B, E, "02", "C01", "A3", B, E, "01", "C01");
        // A3 appears as ApplicantID of an employee, which marks it as hired and removes it; A2
        // stays even though its status differs from A1's.
        Insert("PHRPA0015", "EmployeeID,ApplicantID", "E009", "A3");
        var rows = Data.GetAppLookUpQuickSearch("CompanyID[=]C01");
        Assert.Equal(List("A1XAApp One,A2XBApp Two"), Col(rows, "AppIDExternalIDFullName", false));
        Assert.Equal(List("01,02"), Col(rows, "ApplicantStatus", false));
    }

    [Fact]
    public void PDSBI0005_lists_the_tables_and_the_query_of_each_data_set()
    {
        // T3's data source DS2 has an empty query and is expected to be dropped. T1 has no store
        // table, so its DataSet is empty and T2's is DS1's query.
        Insert("SDATATABLE", "TableName,TableType,StoreTable", "T1", "01", null, "T2", "02", "DS1", "T3", "02", "DS2");
        Insert("SDATASOURCE", "DataSourceName,StringQuery", "DS1", "SELECT 1", "DS2", "");
        var rows = Data.PDSBI0005("");
        Assert.Equal(List("T1,T2"), Col(rows, "TableName"));
        Assert.Equal(List(",SELECT 1"), new[] { "T1", "T2" }.Select(t => Row(rows, "TableName", t)["DataSet"].ToString()));
    }

    [Fact]
    public void PDSORMOBJCLASS_lists_the_object_classes_that_have_master_data()
    {
        Insert("PCMEPORMOBJ", "ObjectClass,ObjectClassDescription", "O", "Org unit", "S", "Position", "J", "Job");
        // Class O has two master-data rows but must appear once, and J has none and must not
        // appear.
        Insert("PCMEPORMMDLIST", "ObjectClass", "O", "O", "S");
        var rows = Data.PDSORMOBJCLASS("");
        Assert.Equal(List("O,S"), Col(rows, "ObjectClass"));
        Assert.Equal(List("Org unit,Position"), Col(rows, "ObjectDescription"));
    }

    [Fact]
    public void PDSEMP0001_lists_the_current_employees()
    {
        SeedEmployees();
        var rows = Data.PDSEMP0001("PayrollGroup[=]PG1");
        Assert.Equal(List("E001,E002"), Col(rows, "EmployeeID"));
        Assert.Equal(List("Ann Lee,Bo Tan"), Col(rows, "FullName"));
    }

    [Fact]
    public void SESSIONDAYSCH_lists_each_session_day_once()
    {
        SeedSessions();
        // Day 1 has two sessions but must be listed once.
        Assert.Equal(List("1,2,3"), Col(Data.SESSIONDAYSCH("ObjectID[=]O1"), "SessionDay"));
    }

    [Fact]
    public void SESSIONSEQSCH_lists_the_sessions_between_two_dates()
    {
        SeedSessions();
        // The date range covers the dates of days 1 and 2 only, so day 3 and object O2 are left
        // out.
        var rows = Data.SESSIONSEQSCH("ObjectID[=]O1,Date[>=]20260105,Date[<=]20260106");
        Assert.Equal(List("1.1,1.2,2.1"), rows.Select(r => r["SessionDay"] + "." + r["SessionSequence"]).OrderBy(s => s));
    }

    [Fact]
    public void PDSDOCFIELD_lists_the_document_fields_with_their_texts_and_functions()
    {
        SeedFields();
        Insert("PCMBSDOCFIELD", "DocType,TableName,FieldName,IsReadOnly", "DOC1", "TBL", "F1", "1", "DOC1", "TBL", "F2", "0", "DOC2", "TBL", "F1", "0");
        Insert("PCMFUNC", "FuncName,FunctionCode,ACTIVE", "FN1", "CODE1", "1");
        // For DOC1, F1 is read-only and has default FN1, so it carries CODE1. F2 has no default,
        // so its FunctionCode is NULL.
        var rows = Data.PDSDOCFIELD("ref.LangId = 'EN',DocType = 'DOC1'");
        Assert.Equal(List("F2,F1"), Col(rows, "FieldName", false));
        Assert.Equal(List("F2,Field One"), Col(rows, "HeaderTitle", false));
        Assert.Equal(new[] { null, "CODE1" }, Col(rows, "FunctionCode", false));
        Assert.Equal(List("0,1"), Col(rows, "ReadOnly", false));
    }

    [Fact]
    public void PDSWFFORWARDTASKRESULT_gives_the_last_task_and_person_in_charge_of_each_open_workflow()
    {
        SeedEmployees();
        // R3's only task has status "F" and is not listed. R1's last task is sequence 2, whose
        // person in charge is group G1, so PICType is Group.
        Insert("PCMWFRUNMAIN", "RegID,BizprocID,EmpIDCreate,CreateDate", "R1", "BP1", "E001", "20261201093000", "R2", "BP1", "E002", "20261202093000", "R3", "BP1", "E001", "20261203093000");
        Insert("PCMWFRUNTASK", "RegID,Sequence,TaskID,WorkFlowStatus", "R1", 1, "T1", "P", "R1", 2, "T2", "P", "R2", 1, "T1", "P", "R3", 1, "T9", "F");
        Insert("PCMWFRUNPIC", "RegID,Sequence,PICEmpID,PICGroup", "R1", 1, "E005", "", "R1", 2, "", "G1", "R2", 1, "E006", "");
        var rows = Data.PDSWFFORWARDTASKRESULT("WorkflowName[=]BP1");
        Assert.Equal(List("R1,R2"), Col(rows, "RegID"));
        Assert.Equal(List("E001 - Ann Lee,E002 - Bo Tan"), Col(rows, "EmpIDCreate"));
        // StartDate is the date part of R1's CreateDate, whose time part is dropped.
        Assert.Equal(List("T2,Group,G1,20261201"), new[] { "TaskName", "PICType", "PICEmployee", "StartDate" }.Select(c => Row(rows, "RegID", "R1")[c].ToString()));
        Assert.Equal(List("T1,Employee,E006"), new[] { "TaskName", "PICType", "PICEmployee" }.Select(c => Row(rows, "RegID", "R2")[c].ToString()));
    }

    [Fact]
    public void PDSACCCOMP_lists_the_company_accounts_with_their_chart_of_accounts()
    {
        Insert("PCMFILOACCCOMPANY", "CompanyID,GlAccount,Description", "C01", "1100", "Cash", "C01", "1200", "Bank", "C02", "1300", "Other");
        Insert("PCMFILOCOAGL", "GlAccount,AccountClass", "1100", "AS", "1200", "AS", "1300", "LI");
        // C02's account is excluded; Display joins GlAccount and Description with " - ".
        var rows = Data.PDSACCCOMP("CompanyID[=]C01");
        Assert.Equal(List("1100 - Cash,1200 - Bank"), Col(rows, "Display"));
        Assert.Equal(List("AS,AS"), Col(rows, "AccountClass"));
    }

    [Fact]
    public void PDSWFCUSTGRUPAPPR_lists_the_roles_of_the_employee_once()
    {
        // E001 holds G1 twice, and the data set must list it once.
        Insert("PCMWFCUSTGRUPAPPR", "EmployeeID,RoleID", "E001", "G1", "E001", "G1", "E001", "G2", "E002", "G3");
        Assert.Equal(List("G1,G2"), Col(Data.PDSWFCUSTGRUPAPPR("EmployeeID[=]E001"), "RoleID"));
    }

    [Fact]
    public void PDSDOCREF_lists_the_open_documents_that_a_document_type_refers_to()
    {
        SeedDocuments();
        var rows = Data.PDSDOCREF("TransType[=]PAY");
        // F3, F4 and S3 are not listed, while the delivery L1 is, through the DLVR reference.
        Assert.Equal(List("F1,F2,L1,S1,S2"), Col(rows, "DocNo"));
        Assert.Equal("Down payment", Row(rows, "DocNo", "S1")["Description"]);
        Assert.Equal("0", Row(rows, "DocNo", "L1")["CompanyID"]);
    }

    [Fact]
    public void GETPHRTMWSCAL_lists_the_calendar_days_of_the_schedule_between_two_dates()
    {
        Insert("PHRTMWSCAL", "Country,WorkScheduleType,Year,DateSpecified,PublicHoliday",
            "ID", "W1", "2026", "20260101", "New Year", "ID", "W1", "2026", "20260817", "Independence", "ID", "W1", "2025", "20251225", "Christmas",
            "SG", "W1", "2026", "20260101", "New Year");
        // The entry from the year before and the SG entry fall outside Country ID and the date
        // range.
        var rows = Data.GETPHRTMWSCAL("Country[=]ID,WorkScheduleType[=]W1,StartDate[=]20260101,EndDate[=]20261231");
        Assert.Equal(List("20260101,20260817"), Col(rows, "DateSpecified"));
        Assert.Equal(List("Independence,New Year"), Col(rows, "PublicHoliday"));
    }

    [Fact]
    public void GETRESULTEMPLOYEECALENDER_lists_the_active_employees_with_job_and_office()
    {
        SeedEmployees();
        Insert("PHROM0001", "ObjectID,ObjectClass,ObjectDescription,StartDate,EndDate", "J1", "J", "Clerk", B, E);
        Insert("PCMEPEMPOFF", "EmployeeOffice,EmployeeOfficeDesc,StartDate,EndDate", "O1", "Head Office", B, E, "O2", "Branch", B, E);
        // Empty Job and EmployeeOffice values match every row. E002's job J2 has no PHROM0001
        // text, so its Job is empty; E003 is not active.
        var rows = Data.GETRESULTEMPLOYEECALENDER("Job[=],EmployeeOffice[=]");
        Assert.Equal(List("E001,E002"), Col(rows, "EmployeeID"));
        Assert.Equal(List("Clerk,Head Office"), new[] { "Job", "EmployeeOffice" }.Select(c => Row(rows, "EmployeeID", "E001")[c].ToString()));
        Assert.Equal(List(",Branch"), new[] { "Job", "EmployeeOffice" }.Select(c => Row(rows, "EmployeeID", "E002")[c].ToString()));
    }

    [Fact]
    public void PYPAYROLLGROUPEMPLOYEE_lists_the_employees_of_the_payroll_group_in_the_range()
    {
        SeedEmployees();
        // The range includes E003, but E003 is in PG2, so only E001 and E002 remain.
        Assert.Equal(List("E001,E002"), Col(Data.PYPAYROLLGROUPEMPLOYEE("EmployeeStart[=]E001,EmployeeEnd[=]E003,PayrollGroup[=]PG1"), "Res"));
    }

    [Fact]
    public void PYCEKPAYMENTUPTO_gives_the_last_period_paid_of_each_employee()
    {
        // E001's latest period comes after the requested one and is ignored, which leaves its
        // previous period. E009 lies outside the employee range.
        Insert("PHRPYTR0303", "EmployeeID,PayrollPeriod", "E001", "202610", "E001", "202611", "E001", "202701", "E002", "202609", "E009", "202611");
        var rows = Data.PYCEKPAYMENTUPTO("EmployeeStart[=]E001,EmployeeEnd[=]E005,PayrollPeriod[=]202612");
        Assert.Equal(List("E001,E002"), Col(rows, "EmployeeID", false));
        Assert.Equal(List("202611,202609"), Col(rows, "PaymentUpTo", false));
    }

    [Fact]
    public void GETCOMBINECOMBO_adds_the_two_fields_joined()
    {
        Insert("PCMEPORMOBJ", "ObjectClass,ObjectClassDescription", "O", "Org unit", "S", "Position");
        var rows = Data.GETCOMBINECOMBO("TableName[=]PCMEPORMOBJ,Field1[=]ObjectClass,Field2[=]ObjectClassDescription");
        // The column name joins the two field names, and each value joins the two fields, for
        // example "O" and "Org unit" give "OOrg unit".
        Assert.Equal(List("OOrg unit,SPosition"), Col(rows, "ObjectClassObjectClassDescription"));
    }

    [Fact]
    public void PDSFILOREMINDERALLOC_lists_the_documents_of_every_header_table_with_status_and_allocation()
    {
        SeedDocuments();
        var rows = Data.PDSFILOREMINDERALLOC("TransType[=]PAY");
        Assert.Equal(List("F1,F2,L1,S1,S2,S3"), Col(rows, "DocNo"));
        // F1 takes status text Posted and S1 takes Released from the two status tables. S1's
        // allocation row is expected to add the Description "Ready".
        Assert.Equal(List("Posted,Released,Ready"), new[] { "F1", "S1", "S1" }.Select((d, i) => Row(rows, "DocNo", d)[i < 2 ? "DocStatusDesc" : "Description"].ToString()));
        Assert.Equal(new object[] { "C01", DBNull.Value, DBNull.Value }, new[] { Row(rows, "DocNo", "F1")["CompanyID"], Row(rows, "DocNo", "L1")["CompanyID"], Row(rows, "DocNo", "L1")["BusinessUnit"] });
    }

    [Fact]
    public void PDSFILOREMINDERPAYTERM_lists_the_documents_with_their_open_payment_terms()
    {
        SeedDocuments();
        var rows = Data.PDSFILOREMINDERPAYTERM("");
        // S3 has no open term and is dropped, and S1 shows its open term item 10, "Down payment".
        Assert.Equal(List("F1,F2,L1,S1,S2"), Col(rows, "DocNo"));
        Assert.Equal(List("Down payment,10,Released"), new[] { "Description", "DocItemID", "DocStatusDesc" }.Select(c => Row(rows, "DocNo", "S1")[c].ToString()));
        Assert.Equal(DBNull.Value, Row(rows, "DocNo", "L1")["CompanyID"]);
    }

    [Fact]
    public void PDSDOCREFALLOC_lists_the_documents_with_the_sales_order_numbers()
    {
        SeedDocuments();
        var rows = Data.PDSDOCREFALLOC("");
        // Sales orders carry their PO and invoice numbers; finance documents have none, so F1's
        // CustPONumber is DBNull.
        Assert.Equal(List("F1,F2,L1,S1,S2,S3"), Col(rows, "DocNo"));
        Assert.Equal(List("PO1,INV1,BU2"), new[] { "CustPONumber", "InvoiceNumber", "BusinessUnit" }.Select(c => Row(rows, "DocNo", "S1")[c].ToString()));
        Assert.Equal(DBNull.Value, Row(rows, "DocNo", "F1")["CustPONumber"]);
    }

    [Fact]
    public void PDSDOCREFPAYTERM_lists_the_documents_with_their_external_ids_and_open_payment_terms()
    {
        SeedDocuments();
        // Limiting to SLS leaves sales orders, and S3 drops out for lack of an open payment term.
        var rows = Data.PDSDOCREFPAYTERM("TransTypeRef[=]SLS");
        Assert.Equal(List("S1,S2"), Col(rows, "DocNo"));
        Assert.Equal(List("XS1,Down payment,10"), new[] { "ExternalID", "Description", "DocItemID" }.Select(c => Row(rows, "DocNo", "S1")[c].ToString()));
    }

    [Fact]
    public void PDSDOCREFESS_lists_the_sales_documents_with_an_open_payment_term()
    {
        SeedDocuments();
        var rows = Data.PDSDOCREFESS("DocType[=]SO");
        // Each open sales order shows the finance type it refers to and its own description.
        Assert.Equal(List("S1,S2"), Col(rows, "DocIDRef"));
        Assert.Equal(List("JV,FIN,Sale 1"), new[] { "DocTypeRef", "TransTypeRef", "DescriptionRef" }.Select(c => Row(rows, "DocIDRef", "S1")[c].ToString()));
    }

    [Fact]
    public void PDSGENMAT_writes_the_next_material_number()
    {
        // Only the PMDMAT0001 counter moves, from 00000012 to 00000013 with its eight-digit
        // padding kept. OTHER stays at 00000005.
        Insert("PCMBSENTERPRISENUMBERDOC", "TableName,CurrentID", "PMDMAT0001", "00000012", "OTHER", "00000005");
        Assert.Equal(List("00000013"), Col(Data.PDSGENMAT(""), "NextID"));
        Assert.Equal(List("00000005,00000013"), Col(Execute("SELECT CurrentID FROM PCMBSENTERPRISENUMBERDOC"), "CurrentID"));
    }

    [Fact]
    public void PDSGENWIZCATNUM_gives_and_writes_the_next_number_of_the_employee_type()
    {
        Insert("WIZCATNUM", "EmployeeType,LastID", "E01", "00000041", "E02", "00000007");
        // Each call both returns and stores the next number: 41 becomes 42, then 43, while E02
        // stays at 00000007 until the parallel part.
        Assert.Equal(List("00000042"), Col(Data.PDSGENWIZCATNUM("E01"), "NextID"));
        Assert.Equal(List("00000043"), Col(Data.PDSGENWIZCATNUM("E01"), "NextID"));
        Assert.Equal(List("00000007,00000043"), Col(Execute("SELECT LastID FROM WIZCATNUM"), "LastID"));
        // Calls at the same time each get a number of their own.
        var start = new Barrier(8);
        // The barrier releases all 8 tasks together. LongRunning gives each task its own thread,
        // so the 8 blocked waiters do not hold up the thread pool.
        var calls = Enumerable.Range(0, 8).Select(_ => Task.Factory.StartNew(() =>
        {
            start.SignalAndWait();
            return Enumerable.Range(0, 25).Select(i => Col(Data.PDSGENWIZCATNUM("E02"), "NextID").Single()).ToList();
        }, TaskCreationOptions.LongRunning)).ToArray();
        // 8 tasks with 25 calls each make 200 calls, and 200 distinct numbers mean that no number
        // was handed out twice.
        Assert.Equal(200, calls.SelectMany(c => c.Result).Distinct().Count());
    }

    [Fact]
    public void PDSFILOMASSPOSTING_totals_the_posted_documents_of_the_company()
    {
        SeedDocuments();
        // The parameters are six positional fields, and the fifth is the company. F3 is another
        // company's and F4 has DocStatus "0", which leaves F1 and F2.
        var rows = Data.PDSFILOMASSPOSTING(",,,,C01,");
        Assert.Equal(List("F1,F2"), Col(rows, "DocNo"));
        Assert.Equal(List("100,30.3"), new[] { "F1", "F2" }.Select(d => Convert.ToString(Row(rows, "DocNo", d)["TotalDebet"], CultureInfo.InvariantCulture)));
        Assert.Equal(List("100,30.3"), new[] { "F1", "F2" }.Select(d => Convert.ToString(Row(rows, "DocNo", d)["TotalCredit"], CultureInfo.InvariantCulture)));
    }

    [Fact]
    public void PDSFILOLOGHEADER_lists_the_mass_posting_logs_newest_first()
    {
        // IDs are inserted out of order, so the expected descending order must come from the data
        // set.
        Insert("CFILOMASSPOSTLOGHEADER", "ID", 1, 3, 2);
        Assert.Equal(List("3,2,1"), Col(Data.PDSFILOLOGHEADER(""), "ID", false));
    }

    // The rules the data sets rest on.

    [Fact]
    public void GetWhereClauseByString_reads_the_three_operators_and_skips_empty_and_bracketless_items()
    {
        // The empty item and "bare" (which has no brackets) are dropped; D[=] gives an empty
        // target value.
        var clauses = DictionaryData.Instance.GetWhereClauseByString("A[=]1,,B[<=]2,bare,C[>=]3,D[=]");
        Assert.Equal(List("A Equal 1,B LessThanOrEqual 2,C GreaterThanOrEqual 3,D Equal "), clauses.Select(c => $"{c.FieldName} {c.Operator} {c.TargetValue}"));
    }

    [Theory]
    [InlineData("EmployeeID[=]S1", "S0")]
    [InlineData("EmployeeID[=]S0", null)]
    [InlineData("EmployeeID[=]N1", null)]
    [InlineData("EmployeeID[=]X9", null)]
    [InlineData("EmployeeID[=]H3,DelegateID[=]S1", "S1")]
    public void PDSLVDELEGATE_branches(string parameters, string delegateId)
    {
        SeedDelegates();
        // S1's delegate is S0, its supervisor. S0 has no supervisor and no peers, N1 is not a
        // head, and X9 is unknown, so those give a single null. A DelegateID item narrows H3's
        // list to S1.
        Assert.Equal(new[] { delegateId }, Col(Data.PDSLVDELEGATE(parameters), "DelegateID"));
    }

    [Fact]
    public void PDSINBOXCOUNT_and_PDSRC0007_give_no_rows_without_a_token()
    {
        SeedWageTypes();
        // Without a Token item, or with an unknown token, both data sets return no rows.
        Assert.Empty(Data.PDSINBOXCOUNT("EmployeeID[=]E001"));
        Assert.Empty(Data.PDSINBOXCOUNT("Token[=]nosuch"));
        Assert.Empty(Data.PDSRC0007("Date[=]20261214,EmployeeID[=]E001"));
    }

    [Theory]
    [InlineData(",,,,,", "F1,F2,F3")]
    [InlineData("20261202,20261205,,,,", "F2")]
    [InlineData("20261202,,,,,", "F2,F3")]
    [InlineData(",,20261204,20261210,,", "F2")]
    public void PDSFILOMASSPOSTING_date_bounds(string parameters, string documents)
    {
        // The first two fields bound DocDate and the next two bound PostingDate. Empty bounds
        // leave F1 to F3, since F4's status excludes it; in each other case shown, only the listed
        // documents' dates fall within the bounds.
        SeedDocuments();
        Assert.Equal(List(documents), Col(Data.PDSFILOMASSPOSTING(parameters), "DocNo"));
    }

    [Theory]
    [InlineData("Job[=]J1,EmployeeOffice[=]", "E001")]
    [InlineData("Job[=],EmployeeOffice[=]O2", "E002")]
    public void GETRESULTEMPLOYEECALENDER_empty_job_or_office_matches_all(string parameters, string employees)
    {
        SeedEmployees();
        Assert.Equal(List(employees), Col(Data.GETRESULTEMPLOYEECALENDER(parameters), "EmployeeID"));
    }

    [Fact]
    public void A_failing_query_throws_instead_of_giving_no_rows()
    {
        // The missing column makes the query fail, and the exception has to reach the caller
        // rather than turn into an empty result.
        Assert.ThrowsAny<Exception>(() => Data.PDSEMP0001("NoSuchColumn[=]x"));
    }
}
