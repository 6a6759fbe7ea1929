namespace IOGuide2.Core.Configs
{
    /// <summary>
    /// Network Setting Values
    /// </summary>
    public static class NetworkConfig
    {
        public const int SOLMETOR_UDP_LOCAL_PORT = 6012;
        public const int SOLMETOR_UDP_REMOTE_PORT = 8000;

        public const int TCP_SCAN_TIME = 3000; //msec.
        //네트워크 통신 TimeOut
        public const int COMM_TIMEOUT = 500;//ms
        //네트워크 통신 Retry횟수
        public const int COMM_RETRY = 3;
        //Modbus 연결상태 체크 interval 시간
        public const int CONN_CHECK_INTERVAL = 1000;//ms

        public const int CLIENT_CONNECT_TIMEOUT = 3000;//ms
    }
}
