// One file for both namespaces that callers name: built in 016 as Fendavel.MSystemHlp.OS and,
// linked, in 018 as Fendavel.OS (018's csproj defines FENDAVEL_OS).
#if FENDAVEL_OS
namespace Fendavel.OS
#else
namespace Fendavel.MSystemHlp.OS
#endif
{
    /// <summary>
    /// Win32 system error codes (winerror.h, lmerr.h, wininet.h), with the values Windows returns.
    /// SUCCESS, ERROR_SUCCESS, NoError and Success all stand for 0.
    /// </summary>
    public enum SystemErrorCodes : int
    {
        SUCCESS = 0,
        ERROR_SUCCESS = 0,
        NoError = 0,
        Success = 0,
        ERROR_INVALID_FUNCTION = 1,
        ERROR_FILE_NOT_FOUND = 2,
        ERROR_PATH_NOT_FOUND = 3,
        ERROR_ACCESS_DENIED = 5,
        ERROR_INVALID_HANDLE = 6,
        ERROR_NOT_ENOUGH_MEMORY = 8,
        ERROR_INVALID_DATA = 13,
        ERROR_READ_FAULT = 30,
        ERROR_GEN_FAILURE = 31,
        ERROR_NOT_SUPPORTED = 50,
        ERROR_DEV_NOT_EXIST = 55,
        ERROR_INVALID_PARAMETER = 87,
        ERROR_INSUFFICIENT_BUFFER = 122,
        ERROR_INVALID_NAME = 123,
        ERROR_BAD_PATHNAME = 161,
        ERROR_ALREADY_EXISTS = 183,
        ERROR_MORE_DATA = 234,
        ERROR_INVALID_ADDRESS = 487,
        ERROR_BAD_DLL_ENTRYPOINT = 609,
        ERROR_IO_INCOMPLETE = 996,
        ERROR_IO_PENDING = 997,
        ERROR_CAN_NOT_COMPLETE = 1003,
        ERROR_SERVICE_NOT_ACTIVE = 1062,
        ERROR_DLL_INIT_FAILED = 1114,
        ERROR_DLL_NOT_FOUND = 1157,
        ERROR_NOT_FOUND = 1168,
        ERROR_BAD_PROFILE = 1206,
        ERROR_REMOTE_SESSION_LIMIT_EXCEEDED = 1220,
        ERROR_NO_NETWORK = 1222,
        ERROR_CANCELLED = 1223,
        ERROR_NETWORK_UNREACHABLE = 1231,
        ERROR_HOST_UNREACHABLE = 1232,
        RPC_S_PROTOCOL_ERROR = 1728,
        NERR_UserNotFound = 2221,
        ERROR_OPEN_FILES = 2401,
        ERROR_INVALID_STATE = 5023,
        WSAETIMEDOUT = 10060,
        ERROR_INTERNET_NAME_NOT_RESOLVED = 12007,
        ERROR_INTERNET_REQUEST_PENDING = 12026,
        ERROR_INTERNET_CONNECTION_ABORTED = 12030,
        ERROR_INTERNET_SEC_CERT_CN_INVALID = 12038,
        ERROR_HTTP_INVALID_SERVER_RESPONSE = 12152,
    }
}
