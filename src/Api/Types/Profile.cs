/*
 * A user profile, which can be built from an AuthUser login result.
 */
using Api.Types;
using System;

namespace Api.Types
{
    [Serializable]
    public class Profile : TransactionKey
    {
        public int id;
        public string last_name;
        public string first_name;
        public string role;
        public int role_id;
        public string nameGuest;
        AuthUser oldUser;
        public int status;
        public string hw_type;
        public string franch_email;

        public Profile()
        {

        }

        /// <summary>
        /// Copies the login fields and keeps a reference to the AuthUser in oldUser; last_name is
        /// left unset.
        /// </summary>
        public Profile(AuthUser user)
        {
            oldUser = user;
            first_name = user.name;
            token = user.token;
            role = user.role;
            status = user.status;
            hw_type = user.hw_type;
            franch_email = user.franch_email;
        }

        /// <summary>
        /// When last_name is null it concatenates as empty, so the name ends with a trailing space.
        /// </summary>
        public string name { get => first_name + " " + last_name; }
    }
}
