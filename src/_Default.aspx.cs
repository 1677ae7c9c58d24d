/*
 * Runs a login page that checks typed credentials against a stored procedure and signs the user in
 * with forms authentication. A visitor who is already authenticated is sent straight on to the
 * page they came for. On a successful check, ValidateUser saves the username in a field and calls
 * init. init reads that user's Shop row and puts the shop name and branch id into session, and
 * only then is the login ticket issued.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.Profile;
using System.Web.UI.WebControls;

using System.Web.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Web.Security;
public class _Default : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    protected HtmlHead Head1;
    protected Login Login1;
    /// <summary>
    /// Set only by ValidateUser just before it calls init; on every other request it stays null.
    /// </summary>
    private string username;

    protected DefaultProfile Profile
    {
        get
        {
            return (DefaultProfile)this.Context.Profile;
        }
    }

    protected global::System.Web.HttpApplication ApplicationInstance {
        get {
            return this.Context.ApplicationInstance;
        }
    }

    protected void Page_Load(object sender, EventArgs e)
    {
         // Signed-in users are redirected to the return URL or the default page instead of seeing
         // the form again.
         if (Page.User.Identity.IsAuthenticated)
        {
            FormsAuthentication.RedirectFromLoginPage(Page.User.Identity.Name, Login1.RememberMeSet);
        }
    }

    protected void init()
    {
        try
        {
            string selectSQL = "select shopname,branchid from Shop where username = @username ";
            string connectionString = WebConfigurationManager.ConnectionStrings["myConnectionString"].ConnectionString;

            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                SqlCommand cmd = new SqlCommand(selectSQL, connection);
                // A null username is sent as DBNull, so the query matches no row and Rows[0]
                // throws IndexOutOfRangeException.
                cmd.Parameters.AddWithValue("@username", (object)username ?? DBNull.Value);
                SqlDataAdapter dap = new SqlDataAdapter(cmd);
                DataSet ds = new DataSet();
                dap.Fill(ds, "Shop");
                // my first field based on the first row of the
                // first table in the returned DataSet.
                string shopname = ds.Tables["Shop"].Rows[0]["shopname"].ToString();
                string branchid = ds.Tables["Shop"].Rows[0]["branchid"].ToString();
                Session["branchna"] = shopname;
                Session["branchid"] = branchid;
            }

        }
        catch (Exception ex) when (ex is NullReferenceException || ex is IndexOutOfRangeException)
        {
            // If the user has no Shop row, the sign-in is undone: the ticket is cleared, the
            // session is emptied and the browser goes back to the login page.
            FormsAuthentication.SignOut();
            Session.RemoveAll();
            FormsAuthentication.RedirectToLoginPage();
        }
    }

    protected void ValidateUser(object sender, EventArgs e)
    {
        int userId = 0;
        string connectionString = WebConfigurationManager.ConnectionStrings["myConnectionString"].ConnectionString;

        using (SqlConnection connection = new SqlConnection(connectionString))
        {
            using (SqlCommand command = new SqlCommand("Validate_Shop"))
            {
                try
                {
                command.CommandType = System.Data.CommandType.StoredProcedure;

                command.Parameters.AddWithValue("@Username", Login1.UserName);
                command.Parameters.AddWithValue("@Password", Login1.Password);
                command.Connection = connection;
                connection.Open();

                userId = Convert.ToInt32(command.ExecuteScalar());
                connection.Close();
                switch (userId)
                {
                        // Only -1 counts as failure; any other returned id, 0 included, signs the
                        // user in.
                        case -1:
                            Login1.FailureText = "Username and/or password is incorrect.";
                            break;

                        default:
                            // The field is set before init because init's query reads it.
                            username = Login1.UserName;
                            init();
                            FormsAuthentication.RedirectFromLoginPage(Login1.UserName, Login1.RememberMeSet);
                            break;

                }
                }
                catch (SqlException)
                {
                    // Any SqlException from opening the connection or running the procedure is
                    // shown as this message.
                    Login1.FailureText = "Account has not been activated.";
                }
            }
        }
    }
}
