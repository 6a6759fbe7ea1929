using System.Threading;

namespace IOGuide2.Core.Models
{
    /// <summary>
    /// [재사용 클래스] 스레드 Base 클래스. 스레드 내 IsAlive 구현
    /// </summary>
    public abstract class ThreadBase
    {
        #region <<< Fields >>>

        /// <summary>
        /// 스레드
        /// </summary>
        protected Thread _thread;

        /// <summary>
        /// 스레드 상태 제어를 위한 플래그
        /// </summary>
        protected readonly ManualResetEvent _stopEvent = new ManualResetEvent(true);

        #endregion

        #region <<< Properties >>>

        /// <summary>
        /// 스레드 활성 여부
        /// </summary>
        public bool IsThreadAlive
        {
            get => !_stopEvent.WaitOne(0);
            protected set
            {
                if (value)
                {
                    _stopEvent.Reset();
                }
                else
                {
                    _stopEvent.Set();
                }
            }
        }

        #endregion

        #region <<< Constructors >>>

        /// <summary>
        /// ThreadBase 클래스의 새 인스턴스를 호출합니다.
        /// </summary>
        public ThreadBase() => _thread = new Thread(ThreadRun) { IsBackground = true };

        #endregion

        #region <<< Methods >>>

        /// <summary>
        /// 스레드 시작
        /// </summary>
        public void Start()
        {
            if (!IsThreadAlive)
            {
                IsThreadAlive = true;
                if (_thread.ThreadState != ThreadState.Unstarted)
                {
                    _thread = new Thread(ThreadRun) { IsBackground = true };
                }
                _thread.Start();
            }
        }

        /// <summary>
        /// 스레드 종료
        /// </summary>
        /// <param name="bJoin">스레드 종료가 완료되만을 기다려야하는지 여부</param>
        public void Stop(bool bJoin = true)
        {
            if (IsThreadAlive)
            {
                IsThreadAlive = false;

                if (bJoin)
                {
                    _thread.Join();
                }
            }
        }

        /// <summary>
        /// 스레드 함수
        /// </summary>
        protected abstract void ThreadRun();

        #endregion
    }
}
