/*
 * Per-instance state of the service class: SQL Server and MySQL connections built from
 * configuration, working buffers and two Presentation objects, all created when an instance is
 * constructed.
 */
using System.Text;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;
using Spire.Presentation;
using MySql.Data.MySqlClient;

namespace MintES
{
    public partial class MintExternalService : IMintExternalService
    {
        /// <summary>
        /// If a named connection string is missing, the lookup yields null and construction fails.
        /// </summary>
        SqlConnection Con = new SqlConnection(ConfigurationManager.ConnectionStrings["Con"].ConnectionString);
        MySqlConnection mintCon = new MySqlConnection(ConfigurationManager.ConnectionStrings["MySql"].ToString());
        string xStr = "";
        int nSlideNo = 0;
        string ImageFile = "";
        string appCategory = "F";
        DataTable dtAssets = new DataTable();
        DataSet dsApp = new DataSet();
        Presentation presentationSet1 = new Presentation();
        Presentation presentationSet2 = new Presentation();
        StringBuilder html = new StringBuilder();
    }
}
