/*
 * Exception type used across these wrappers, carrying an AF_CD_ExceptionCode. Plain constructors
 * set the code to None, an APIException has its code mapped through GH_Utils, and any other
 * exception is marked Failed.
 */
using System;
using AntFarm.API;

namespace AntFarmGH.Components.Datatypes
{
    [Serializable]
    public class AF_CD_Exception : Exception
    {
        public AF_CD_ExceptionCode Code { get; private set; }

        public AF_CD_Exception()
        {
            Code = AF_CD_ExceptionCode.None;
        }

        public AF_CD_Exception(AF_CD_ExceptionCode code)
        {
            Code = code;
        }

        public AF_CD_Exception(string message) : base(message)
        {
            Code = AF_CD_ExceptionCode.None;
        }

        public AF_CD_Exception(AF_CD_ExceptionCode code, string message) : base(message)
        {
            Code = code;
        }

        public AF_CD_Exception(AF_CD_ExceptionCode code, string message, Exception inner) : base(message, inner)
        {
            Code = code;
        }

        /// <summary>
        /// Copies the message and takes ex's own InnerException as the inner exception, so ex
        /// itself is not in the chain. Use the three-argument constructor to keep ex.
        /// </summary>
        public AF_CD_Exception(APIException ex) : base(ex.Message, ex.InnerException)
        {
            Code = GH_Utils.ConvertAPIExceptionCodeToAF_CD_ExceptionCode(ex.Code);
        }

        /// <summary>
        /// Also copies the message and takes ex.InnerException instead of ex, with the code fixed
        /// to Failed.
        /// </summary>
        public AF_CD_Exception(System.Exception ex) : base(ex.Message, ex.InnerException)
        {
            Code = AF_CD_ExceptionCode.Failed;
        }
    }
}
