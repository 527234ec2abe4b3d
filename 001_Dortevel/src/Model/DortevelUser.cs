/*
 * Extends FirebaseUser with profile fields held as plain strings and builds a display name from
 * the name parts. It also lists the column names of the usersInfo table. The property names and
 * the DBTable names match one to one, but nothing here maps one to the other.
 */
using LanbeLia.Models;
using Newtonsoft.Json;

namespace Dortevel.Model
{
    public class DortevelUser: FirebaseUser
    {
        public string Id { get; set; }
        public string Email { get; set; }
        public string Names { get; set; }
        public string FirstLastName { get; set; }
        public string LastName { get; set; }
        public string Gender { get; set; }
        public string BirthDate { get; set; }
        public string HasCard { get; set; }
        public string CardNumber { get; set; }

        /// <summary>
        /// Joins the non-blank parts in the order Names, FirstLastName, LastName with single
        /// spaces, so blank parts add no extra spaces. For example, Names "Ana", FirstLastName null
        /// and LastName "Ruiz" give "Ana Ruiz"; all blank gives an empty string.
        /// </summary>
        public string FullName
        {
            get
            {
                var fullname = "";
                if (!string.IsNullOrWhiteSpace(Names))
                {
                    fullname += Names;
                }

                if (!string.IsNullOrWhiteSpace(FirstLastName))
                {
                    if (!string.IsNullOrWhiteSpace(fullname))
                    {
                        fullname += " ";
                    }

                    fullname += FirstLastName;
                }

                if (!string.IsNullOrWhiteSpace(LastName))
                {
                    if (!string.IsNullOrWhiteSpace(fullname))
                    {
                        fullname += " ";
                    }

                    fullname += LastName;
                }

                return fullname;
            }
        }


        #region DBModel
        /// <summary>
        /// Storage key names; FirstLastName maps to firstLastname and LastName to lastname.
        /// </summary>
        public static class DBTable
        {
            public const string TableName = "usersInfo";
            public const string Id = "id";
            public const string Email = "email";
            public const string Names = "names";
            public const string FirstLastName = "firstLastname";
            public const string LastName = "lastname";
            public const string Gender = "gender";
            public const string BirthDate = "birthdate";
            public const string HasCard = "hasCard";
            public const string CardNumber = "cardNumber";

        }
        #endregion
    }
}
