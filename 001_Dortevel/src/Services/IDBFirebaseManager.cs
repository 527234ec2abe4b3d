/*
 * Save, read and update of a DortevelUser as async tasks; each can also report success through an
 * optional bool callback.
 */
using System;
using System.Threading.Tasks;
using Dortevel.Model;

namespace Dortevel.Services
{
    public interface IDBFirebaseManager
    {
        Task SaveUserInfo(DortevelUser user, Action<bool> OnCompleted = null);
        Task GetUserInfo(DortevelUser dortevelUser, Action<bool> OnCompleted = null);
        Task UpdateUserInfo(DortevelUser dortevelUser, Action<bool> OnCompleted = null);
    }
}
