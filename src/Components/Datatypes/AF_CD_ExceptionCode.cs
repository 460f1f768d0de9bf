/*
 * Status codes classifying an outcome, from none through informational levels.
 */
namespace AntFarmGH.Components.Datatypes
{
    public enum AF_CD_ExceptionCode
    {
        None,
        Canceled,
        Success,
        Warning,
        Failed,
        Information,
        Exclamation
        

    }

}
