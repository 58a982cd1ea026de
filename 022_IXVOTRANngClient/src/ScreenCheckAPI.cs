/*
 * Public face of the screen-check feature, working in two directions. The first group of methods
 * each sends one named command through ReqClient and reduces the reply to a bool. The static
 * events at the bottom are raised when ScreenCheckSubClient receives the matching topic, so
 * subscribers react to pushes from the other side.
 */
using System;
using Obdalio.Message.NNG.CommMsg;
using Obdalio.Message.NNG.Serialization;
using IXVOTRA.Common.Enum;
using IXVOTRA.NngComm.BusinessModel;

namespace IXVOTRA.NngClient
{
    public class ScreenCheckAPI
    {
        public static bool StartUpScreenCheck()
        {
            NngCommMsg reply = ReqClient.SendAndReceive(MethodName.StartUpScreenCheck);
            return ReqClient.AnalyzeBooleanMsg(reply);
        }

        public static bool ShutDownScreenCheck()
        {
            NngCommMsg reply = ReqClient.SendAndReceive(MethodName.ShutdownScreenCheck);
            return ReqClient.AnalyzeBooleanMsg(reply);
        }

        /// <summary>
        /// Sends GoBack, not a menu-specific method name.
        /// </summary>
        public static bool ScreenCheckMenuPage()
        {
            NngCommMsg reply = ReqClient.SendAndReceive(MethodName.GoBack);
            return ReqClient.AnalyzeBooleanMsg(reply);
        }

        public static bool ScreenCheckAudioTest()
        {
            NngCommMsg reply = ReqClient.SendAndReceive(MethodName.AudioTest);
            return ReqClient.AnalyzeBooleanMsg(reply);
        }

        public static bool ScreenCheckDeadPixelTest()
        {
            NngCommMsg reply = ReqClient.SendAndReceive(MethodName.DeadPixelsTest);
            return ReqClient.AnalyzeBooleanMsg(reply);
        }

        public static bool ScreenCheckLightTest()
        {
            NngCommMsg reply = ReqClient.SendAndReceive(MethodName.LightTest);
            return ReqClient.AnalyzeBooleanMsg(reply);
        }

        public static bool ScreenCheckTouchTest()
        {
            NngCommMsg reply = ReqClient.SendAndReceive(MethodName.TouchTest);
            return ReqClient.AnalyzeBooleanMsg(reply);
        }

        /// <summary>
        /// Returns the decoded integer array model directly, without the boolean check the other
        /// commands use.
        /// </summary>
        public static NngIntgerArrayModel ScreenCheckReadTestResult()
        {
            NngCommMsg reply = ReqClient.SendAndReceive(MethodName.ReadTestResult);
            return reply.GetNngModel<NngIntgerArrayModel>();
        }

        /// <summary>
        /// Sends the given array as the request body, while the other commands send an empty object
        /// through the parameterless SendAndReceive overload.
        /// </summary>
        public static bool ScreenCheckWriteTestResult(NngIntgerArrayModel data)
        {
            NngCommMsg reply = ReqClient.SendAndReceive(MethodName.WriteTestResult, data);
            return ReqClient.AnalyzeBooleanMsg(reply);
        }


        /// <summary>
        /// These are static events, so handlers stay attached for the life of the process unless
        /// removed. With no handler, the raising methods do nothing.
        /// </summary>
        public static event Action MenuPageHandler;

        public static event Action DeadPixelsTestHandler;

        public static event Action AudioTestHandler;

        public static event Action LightTestHandler;

        public static event Action TouchTestHandler;


        /// <summary>
        /// Raising methods called by ScreenCheckSubClient's topic handlers; each invokes its event
        /// on the calling thread.
        /// </summary>
        public static void MenuPage()
        {
            MenuPageHandler?.Invoke();
        }

        public static void DeadPixelsTest()
        {
            DeadPixelsTestHandler?.Invoke();
        }

        public static void AudioTest()
        {
            AudioTestHandler?.Invoke();
        }

        public static void LightTest()
        {
            LightTestHandler?.Invoke();
        }

        public static void TouchTest()
        {
            TouchTestHandler?.Invoke();
        }
    }
}
