/*
 * Checks what the world does when its coroutines throw. It flags the crash and asks once, through
 * the input box, whether to send the error log. On either answer it saves the game into
 * Global.savedGameError and stops reacting to the buttons. A local listener from ErrorLogApi
 * receives the report through the default web proxy; it takes the right key, a wrong one, or is
 * stopped. Console output is captured so the tests can read what was posted or logged. Each test
 * gets its own temporary crash folder and restores the globals, proxy and console it changed.
 */
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Net.Sockets;
using DalreLor.MyCiv;
using DalreLor.Shared.Hex;
using DalreLor.Shared.UI;
using DalreLor.Shared.Utils;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class ErrorReportTests : IDisposable
    {
        /// <summary>
        /// These are read when the instance is made, before a test changes them, and Dispose puts
        /// them back.
        /// </summary>
        readonly string _savedGameError = Global.savedGameError;
        readonly IWebProxy _proxy = WebRequest.DefaultWebProxy;
        readonly TextWriter _console = Console.Out;
        readonly StringWriter _out = new StringWriter();
        readonly HexWorld _world;
        readonly UIInputBoxHelper _box;
        TcpListener _api;

        public ErrorReportTests()
        {
            EngineLoop.Reset();
            Global.ClearVariables();
            Global.savedGameError = Path.Combine(Path.GetTempPath(), "crashed-" + Guid.NewGuid().ToString("N")) + "/";
            Directory.CreateDirectory(Global.savedGameError);
            GameObject go = new GameObject("HexWorld");
            // The object stays inactive while the translation manager and input box are added, so
            // the world only starts once both are in place.
            go.SetActive(false);
            _world = go.AddComponent<HexWorld>();
            _world.translationManager = go.AddComponent<TranslationManager>();
            _box = TestWorld.InputBox(_world);
            go.SetActive(true);
            Console.SetOut(_out);
        }

        public void Dispose()
        {
            Console.SetOut(_console);
            WebRequest.DefaultWebProxy = _proxy;
            _api?.Stop();
            UnityEngine.Object.Destroy(_world.gameObject);
            Directory.Delete(Global.savedGameError, true);
            Global.savedGameError = _savedGameError;
            Global.errorLog = null;
            Global.ClearVariables();
            EngineLoop.Reset();
        }

        /// <summary>
        /// The error-log API stand-in accepting key, reached through the proxy setting as http_proxy does.
        /// </summary>
        void StartApi(string key)
        {
            _api = ErrorLogApi.Start(0, key);
            // The listener's port is read back from its endpoint, and web requests then go through
            // the listener as their proxy.
            WebRequest.DefaultWebProxy = new WebProxy("127.0.0.1", ((IPEndPoint)_api.LocalEndpoint).Port);
        }

        /// <summary>
        /// A coroutine of the world throws, twice: the engine logs each exception, as Unity does.
        /// </summary>
        void Crash()
        {
            _world.StartCoroutine(Throw());
            _world.StartCoroutine(Throw());
        }

        static IEnumerator Throw()
        {
            throw new InvalidOperationException("unit left in a broken state");
            yield break;
        }

        // The crashed game is saved into Global.savedGameError.
        static void ClickAndSave(Button button)
        {
            button.onClick.Invoke();
            // Exactly one .myciv file is expected, so a second save would fail the test.
            Assert.Single(Directory.GetFiles(Global.savedGameError, "*.myciv"));
        }

        [Fact]
        public void CrashAsksOnceAndYesPostsTheReportWithTheKeyThenSavesAndUnhooksTheButtons()
        {
            StartApi(Global.myCivApiKey);
            Crash();

            Assert.True(_world.bGameCrashed);
            Assert.True(Global.gameCrashed);
            Assert.True(_box.gameObject.activeSelf);
            Assert.Equal("The game has crashed. Send the error log?", _box.txtMessage.text);
            ClickAndSave(_box.btnYes);
            // After the first Yes has saved, further Yes and No clicks must do nothing: the box
            // stays hidden and only one report line is printed.
            _box.btnYes.onClick.Invoke();
            _box.btnNo.onClick.Invoke();

            Assert.False(_box.gameObject.activeSelf);
            string[] reports = Array.FindAll(_out.ToString().Split('\n'), l => l.StartsWith("Error report: "));
            string report = Assert.Single(reports);
            // The report carries the exception type and message, the version, the device id and
            // the LinuxPlayer platform.
            Assert.Contains("\"message\":\"InvalidOperationException: unit left in a broken state\"", report);
            Assert.Contains("\"gameVersion\":\"" + Global.version + "\",\"deviceId\":\"" + Global.deviceId + "\",\"platform\":\"LinuxPlayer\"", report);
            Assert.Contains("Throw", Global.errorLog.stackTrace);
        }

        [Fact]
        public void YesRefusedByTheApiLogsTheErrorAndStillSaves()
        {
            StartApi("another key");
            Crash();

            ClickAndSave(_box.btnYes);

            // A wrong key draws a 401 from the listener, which is logged while the save still
            // happens.
            Assert.Contains("Api Error : The remote server returned an error: (401) Unauthorized.", _out.ToString());
        }

        [Fact]
        public void YesWithTheApiUnreachableLogsTheErrorAndStillSaves()
        {
            StartApi(Global.myCivApiKey);
            // Stopping the listener before the crash makes the post fail to connect.
            _api.Stop();
            Crash();

            ClickAndSave(_box.btnYes);

            Assert.Contains("Api Error : ", _out.ToString());
        }

        [Fact]
        public void NoSendsNothingThenSavesAndUnhooksTheButtons()
        {
            StartApi(Global.myCivApiKey);
            Crash();

            ClickAndSave(_box.btnNo);
            // After No has saved, neither button does anything more, and no report is printed.
            _box.btnYes.onClick.Invoke();
            _box.btnNo.onClick.Invoke();

            Assert.False(_box.gameObject.activeSelf);
            Assert.DoesNotContain("Error report: ", _out.ToString());
        }
    }
}
