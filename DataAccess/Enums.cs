namespace DataAccess.Entities
{
    /// <summary>
    /// Статус методики (Methodic.Status). 3 - модернизирована; ниже 2 методика ещё разрабатывается.
    /// </summary>
    public enum E_MethodicStatus
    {
        Analysing = 2,
        Publish = 4,
        AllowedToUse = 5,
        Archive = 6,
        Repair = 7
    }
}

namespace DataAccess.Enums
{
    /// <summary>
    /// Система, к которой относится учётная запись (User.UserSystem).
    /// </summary>
    public enum E_UserSystem
    {
        Methodics,
        Publication
    }
}
