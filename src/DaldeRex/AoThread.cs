/*
 * Runs a long job on one background thread and reports to a control's UI thread. The owner calls
 * Activate once, then Start to release the body's WaitStart, and Stop or TerminateThread to signal
 * it. The body polls WaitStop, calls Complete when finished, and posts messages with InvokeMain;
 * InvokeMain queues them under lock_ and has the owner's thread run MainHandler. MainHandler shows
 * a queued AoException, sets IsError and calls the callback, which can fetch other messages with
 * GetMsg. If the body throws, ThreadHandler flags the error, calls the callback once and restarts
 * the body.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace DaldeRex
{
    /// <summary>
    /// 長い処理を実行するワーカースレッドです。
    /// UIスレッドからStart/Stopし、ワーカーからはメッセージをオーナーのスレッドへ送ります。
    /// </summary>
    public class AoThread
    {
        private readonly string name_;
        private readonly ThreadStart body_;
        private readonly ThreadPriority priority_;
        /// <summary>
        /// Timeout in milliseconds for each WaitStop call.
        /// </summary>
        private readonly int yieldMs_;
        private readonly AoThreadEventHandler callback_;
        /// <summary>
        /// The control whose thread runs MainHandler and the callback. BeginInvoke and Invoke on it
        /// need its window handle to exist.
        /// </summary>
        private readonly Control owner_;

        private Thread thread_;
        /// <summary>
        /// Guarded by lock_. It is unInitialized until Activate, busy from Start until Complete or
        /// a body exception, and idle otherwise.
        /// </summary>
        private StateMachine state_;
        private bool isError_;
        /// <summary>
        /// Volatile because the worker reads it in its catch block without taking lock_.
        /// </summary>
        private volatile bool terminated_;
        private readonly object lock_ = new object();
        /// <summary>
        /// Written by the worker and read on the owner's thread by MainHandler and GetMsg, so it is
        /// touched only under lock_.
        /// </summary>
        private readonly Queue<object> msgQueue_ = new Queue<object>();
        /// <summary>
        /// Startで立ち、WaitStartが消費するイベント（ワーカーがWaitStartに着く前のStartも失われない）
        /// </summary>
        private readonly AutoResetEvent startEvent_ = new AutoResetEvent(false);
        /// <summary>
        /// Stop（またはTerminateThread）で立ち、次のStartまで立ったままのイベント
        /// </summary>
        private readonly ManualResetEvent stopEvent_ = new ManualResetEvent(false);
        /// <summary>
        /// Set by TerminateThread and never reset, so every later WaitStart returns false.
        /// </summary>
        private readonly ManualResetEvent terminateEvent_ = new ManualResetEvent(false);


        /// <summary>
        /// ワーカースレッドを用意します。スレッドはActivateで作られます。
        /// </summary>
        /// <param name="name">スレッド名（メッセージの表題）</param>
        /// <param name="body">ワーカーの処理（WaitStartで開始を待つループ）</param>
        /// <param name="priority">スレッドの優先度</param>
        /// <param name="yieldMs">WaitStopが停止要求を待つ時間[ms]</param>
        /// <param name="callback">オーナーのスレッドで呼ばれるコールバック</param>
        /// <param name="owner">コールバックを実行するコントロール</param>
        public AoThread([In] string name, [In] ThreadStart body, [In] ThreadPriority priority, [In] int yieldMs,
            [In] AoThreadEventHandler callback, [In] Control owner)
        {
            name_ = name;
            body_ = body;
            priority_ = priority;
            yieldMs_ = yieldMs;
            callback_ = callback;
            owner_ = owner;
            thread_ = null;
            state_ = StateMachine.unInitialized;
            isError_ = false;
            terminated_ = false;
        }


        #region Properties
        /// <summary>
        /// 処理本体が例外で終わったとき、またはAoExceptionがメッセージで報告されたときtrue（次のStartで戻ります）
        /// </summary>
        public bool IsError
        {
            get
            {
                // Locked because the worker thread and the owner's thread both write isError_.
                lock (lock_)
                {
                    return isError_;
                }
            }
        }
        #endregion


        #region Owner side
        /// <summary>
        /// ワーカースレッドを作って走らせます。
        /// </summary>
        public void Activate()
        {
            lock (lock_)
            {
                // Only an uninitialized object moves to idle, so a busy state set by an earlier
                // Start is kept.
                if (state_ == StateMachine.unInitialized)
                {
                    state_ = StateMachine.idle;
                }
            }
            thread_ = new Thread(new ThreadStart(ThreadHandler));
            thread_.Name = name_;
            thread_.Priority = priority_;
            // A background thread does not keep the process alive after the forms close.
            thread_.IsBackground = true;
            thread_.Start();
        }

        /// <summary>
        /// 処理を開始させます。処理中ならAoExceptionを投げます。
        /// </summary>
        public void Start()
        {
            lock (lock_)
            {
                // A second Start before Complete is refused, not queued.
                if (state_ == StateMachine.busy)
                {
                    throw new AoException("1006:The thread is busy[" + name_ + "]");
                }
                state_ = StateMachine.busy;
                isError_ = false;
                // Stop is cleared before the start is signalled, so a new run never sees the stop
                // request left from the previous run.
                stopEvent_.Reset();
                startEvent_.Set();
            }
        }

        /// <summary>
        /// 処理の停止を要求します。待ちません（コールバックの中からも呼べます）。
        /// </summary>
        public void Stop()
        {
            // The body notices the request at its next WaitStop call. The state stays busy until
            // the body calls Complete.
            stopEvent_.Set();
        }

        /// <summary>
        /// ワーカースレッドを終わらせます（FormClosingで呼びます）。待ちません。
        /// </summary>
        public void TerminateThread()
        {
            // Set before the events. An exception the body throws while shutting down is then
            // neither reported nor followed by a restart.
            terminated_ = true;
            terminateEvent_.Set();
            // Also sets stopEvent_, so a body blocked in WaitStop returns at once.
            stopEvent_.Set();
        }

        /// <summary>
        /// ワーカーが送ったメッセージを1つ取り出します。
        /// </summary>
        /// <returns>メッセージ。無いときはnull</returns>
        public object GetMsg()
        {
            lock (lock_)
            {
                // Returns null rather than throwing when the queue is empty.
                if (msgQueue_.Count == 0)
                {
                    return null;
                }
                return msgQueue_.Dequeue();
            }
        }
        #endregion


        #region Worker side
        /// <summary>
        /// Startを待ちます。
        /// </summary>
        /// <returns>開始ならtrue、TerminateThreadされたらfalse</returns>
        public bool WaitStart()
        {
            // WaitAny returns the lowest signalled index, so termination wins when both events are
            // set.
            return WaitHandle.WaitAny(new WaitHandle[] { terminateEvent_, startEvent_ }) != 0;
        }

        /// <summary>
        /// 最大yieldMsだけ停止要求を待ちます。
        /// </summary>
        /// <returns>停止が要求されていればtrue</returns>
        public bool WaitStop()
        {
            // Returns false after yieldMs_ without a stop request. A zero yieldMs_ only tests the
            // event.
            return stopEvent_.WaitOne(yieldMs_);
        }

        /// <summary>
        /// 処理の完了を知らせます（続けて2度呼んでも構いません）。
        /// </summary>
        public void Complete()
        {
            lock (lock_)
            {
                state_ = StateMachine.idle;
            }
        }

        /// <summary>
        /// メッセージを積み、オーナーのスレッドでコールバックを呼びます（待ちません）。
        /// </summary>
        /// <param name="msg">メッセージ</param>
        public void InvokeMain([In] object msg)
        {
            lock (lock_)
            {
                msgQueue_.Enqueue(msg);
            }
            // Returns at once. One MainHandler call is posted for each message.
            owner_.BeginInvoke(new MethodInvoker(MainHandler));
        }

        /// <summary>
        /// メッセージを積み、オーナーのスレッドでコールバックを呼んで、終わるまで待ちます。
        /// </summary>
        /// <param name="msg">メッセージ</param>
        public void InvokeMainAndWaitInfinite([In] object msg)
        {
            lock (lock_)
            {
                msgQueue_.Enqueue(msg);
            }
            // Control.Invoke blocks the worker until MainHandler and the callback have finished on
            // the owner's thread.
            owner_.Invoke(new MethodInvoker(MainHandler));
        }
        #endregion


        #region Helper functions
        /// <summary>
        /// ワーカースレッドの本体。処理本体が例外で終わったらエラーを知らせ、処理本体をやり直します。
        /// </summary>
        private void ThreadHandler()
        {
            bool failed;

            do
            {
                failed = false;
                try
                {
                    // The body is expected to loop on WaitStart; a normal return ends the thread.
                    body_();
                }
                catch (Exception)
                {
                    // After TerminateThread an exception ends the thread without being reported.
                    if (!terminated_)
                    {
                        failed = true;
                        lock (lock_)
                        {
                            isError_ = true;
                            // Back to idle, so the next Start is accepted after a failure.
                            state_ = StateMachine.idle;
                        }
                    }
                }
                if (failed)
                {
                    // メッセージ無しでコールバックを1度呼ぶ
                    try
                    {
                        // IsError is already true when this callback runs. The body is restarted
                        // whether or not the post succeeds.
                        owner_.BeginInvoke(new MethodInvoker(callback_));
                    }
                    catch (InvalidOperationException)
                    {
                        // オーナーは閉じられている
                    }
                }
            }
            while (failed);
        }

        /// <summary>
        /// オーナーのスレッドで実行されます。先頭のメッセージがAoExceptionなら利用者に示し、エラーとしてコールバックします。
        /// </summary>
        private void MainHandler()
        {
            AoException aoEx = null;

            lock (lock_)
            {
                // Only the head of the queue is checked. Other message types stay queued for the
                // callback to fetch with GetMsg.
                if (msgQueue_.Count != 0 && msgQueue_.Peek() is AoException)
                {
                    aoEx = (AoException)msgQueue_.Dequeue();
                    isError_ = true;
                }
            }
            if (aoEx != null)
            {
                // Shown after lock_ is released, so the worker can keep queuing while the modal
                // box is open.
                MessageBox.Show(aoEx.Message, name_, MessageBoxButtons.OK, MessageBoxIcon.Hand,
                    MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }
            // Called whether or not an AoException was found, so each posted message yields one
            // callback.
            callback_();
        }
        #endregion
    }
}
