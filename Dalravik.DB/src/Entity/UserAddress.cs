/*
 * Maps one UserAddress row, an address record linked to a user through UserID, onto a typed
 * entity. Refactoring fills the public properties from a SqlDataReader by column name, and Key
 * derives its identity from UserAddressID.
 */
using System.Data.SqlClient;
using Dalravik.DB.SqlGateway;

namespace Dalravik.DB.Entity
{
    public class UserAddress : EntityBase
    {
        #region Properties
        private const string KeyStruct = "UserAddressID:{0}";
        /// <summary>
        /// UserAddressID 42 gives the key "UserAddressID:42", and an unloaded entity gives
        /// "UserAddressID:0".
        /// </summary>
        public override string Key
        {
            get
            {
                return string.Format(KeyStruct, this.UserAddressID);
            }
        }
        internal override string Table
        {
            get
            {
                return "UserAddress";
            }
        }

        public int UserAddressID { get; set; }
        public int UserID { get; set; }
        public string AddressTitle { get; set; }
        public string RealName { get; set; }
        public int AreaID { get; set; }
        public string Address { get; set; }
        public string Email { get; set; }
        public string Telephone { get; set; }
        public string Cellphone { get; set; }
        public string ZipCode { get; set; }
        public bool IsDefault { get; set; }
        #endregion
        #region Methods
        /// <summary>
        /// AddressTitle, Email, Telephone and Cellphone are read with null, cast to string, as a
        /// third argument. RealName, Address and ZipCode use the two-argument form. A new string
        /// column has to pick one of these two patterns.
        /// </summary>
        protected override void Refactoring(SqlDataReader reader)
        {
            this.UserAddressID = SafeDBValue.GetSafeValue<int>(reader, "UserAddressID");
            this.UserID = SafeDBValue.GetSafeValue<int>(reader, "UserID");
            this.AddressTitle = SafeDBValue.GetSafeValue<string>(reader, "AddressTitle", (string)null);
            this.RealName = SafeDBValue.GetSafeValue<string>(reader, "RealName");
            this.AreaID = SafeDBValue.GetSafeValue<int>(reader, "AreaID");
            this.Address = SafeDBValue.GetSafeValue<string>(reader, "Address");
            this.Email = SafeDBValue.GetSafeValue<string>(reader, "Email", (string)null);
            this.Telephone = SafeDBValue.GetSafeValue<string>(reader, "Telephone", (string)null);
            this.Cellphone = SafeDBValue.GetSafeValue<string>(reader, "Cellphone", (string)null);
            this.ZipCode = SafeDBValue.GetSafeValue<string>(reader, "ZipCode");
            this.IsDefault = SafeDBValue.GetSafeValue<bool>(reader, "IsDefault");


        }
        #endregion
    }
}
