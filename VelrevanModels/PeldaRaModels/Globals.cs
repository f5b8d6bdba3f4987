/*
 * Holds the folder and file names that DBManager joins into the database path.
 */
namespace PeldaRaModels
{
    class Globals
    {
        public static readonly string COMPANY_NAME = "Valtevia";
        public static string APP_NAME = "PeldaRa 6";
        public static readonly string DB_FILE = "peldara6.db";
    }

}
