/*
 * Stores the signed-in member as the single row of a tblUser table in an SQLite file under local
 * app data. The file and table are opened and created when the controller is built. Every read and
 * write takes one lock shared by all instances. Saving clears the table before inserting, so
 * GetUser reads back at most the last member saved, and BorraTabla empties the table.
 */
using System;
using System.IO;
using Lordalor.Domain.Users;
using SQLite;

namespace Lordalor.Data
{
    /// <summary>
    /// Keeps the signed-in member in one SQLite file in the app's data folder.
    /// </summary>
    public class UserDatabaseController
    {
        /// <summary>
        /// Static, so every controller instance serializes on the same lock, even though each
        /// instance opens its own connection.
        /// </summary>
        private static readonly object locker = new object();
        private readonly SQLiteConnection database;

        public UserDatabaseController()
        {
            var folder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create);
            database = new SQLiteConnection(Path.Combine(folder, "Lordalor.db3"));
            database.CreateTable<tblUser>();
        }

        /// <summary>The stored member, or null when nobody is signed in.</summary>
        public tblUser GetUser()
        {
            lock (locker)
            {
                return database.Table<tblUser>().FirstOrDefault();
            }
        }

        /// <summary>Replaces the stored member with the server's copy and returns it.</summary>
        public tblUser ActualizarUsuario(string email, JsonModelResponse_Login usuario, string password)
        {
            var user = new tblUser
            {
                user_id = usuario.user_id,
                name = usuario.name,
                lastname = usuario.lastname,
                email = email,
                password = password,
                contract_id = usuario.contract_id,
                member_type = usuario.member_type,
                profile_photo = usuario.profile_photo,
                members_register = usuario.members_register
            };
            lock (locker)
            {
                // The delete and the insert commit together; if the insert throws, the transaction
                // rolls back and the previous member stays.
                database.RunInTransaction(() =>
                {
                    database.DeleteAll<tblUser>();
                    database.Insert(user);
                });
            }
            return user;
        }

        public void BorraTabla()
        {
            lock (locker)
            {
                database.DeleteAll<tblUser>();
            }
        }
    }
}
