/*
 * Wraps Monitor so that one call either takes or releases a lock, using one shared static object
 * by default.
 */
namespace ZalneNex.Utility
{
    public class DlThread
    {
        public static object ObjEnter = new object();

        /// <summary>
        /// 线程进入、退出统一函数 bEnter(true进，false出)
        /// 记得进出配对
        /// </summary>
        /// <param name="bEnter"></param>
        public static void Enter(bool bEnter)
        {
            Enter(bEnter, ObjEnter);
        }

        /// <summary>
        /// 线程进入、退出统一函数 bEnter(true进，false出)
        /// 记得进出配对
        /// </summary>
        /// <param name="bEnter"></param>
        public static void Enter(bool bEnter, object oLockObj)
        {
            // A null lock object falls back to ObjEnter. Each exit must come from the entering
            // thread on the same object, or Monitor.Exit throws.
            object objLock = ObjEnter;
            if (oLockObj != null)
            {
                objLock = oLockObj;
            }
            if (bEnter)
            {
                System.Threading.Monitor.Enter(objLock);
            }
            else
            {
                System.Threading.Monitor.Exit(objLock);
            }
        }
    }
}
