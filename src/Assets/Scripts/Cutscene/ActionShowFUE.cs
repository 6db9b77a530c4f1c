/*
 * Cutscene step that shows the first-time tutorial overlay for one stage. ReadXml stores the stage
 * name. Start gets the shared "GameFUE" window, opens it, loads that stage's overlay into it and
 * finishes in the same call. ForceFinish repeats the same show after the base force-finish, so the
 * overlay still appears when the step is cut short.
 */
using Assets.Scripts.Quests;
using System;
using System.Xml;
using UnityEngine;

namespace Assets.Scripts.Cutscene
{
    /// <summary>
    /// アクション：FUEを見せる
    /// </summary>
    internal class ActionShowFUE : ActionBase
    {
        private string _stageName;

        /// <summary>
        /// Looked up fresh in ShowFUE each time; it is not kept valid between calls.
        /// </summary>
        private UIGameFUEWindow _fueWindow;

        public override void Start()
        {
            base.Start();

            ShowFUE();
            Finish();
        }

        public override void ForceFinish()
        {
            // Base force-finish runs before the overlay is shown. If Start already ran, the window
            // is opened and loaded a second time.
            base.ForceFinish();

            ShowFUE();
        }

        public void ShowFUE()
        {
            _fueWindow = UIMainController.Instance.GetWindow<UIGameFUEWindow>("GameFUE");
            // The window is opened before LoadFUE is given the stage name, so the overlay is
            // loaded into a window that is already open.
            _fueWindow.OpenWindow();
            _fueWindow.LoadFUE(_stageName);
        }


        public override bool ReadXml(XmlReader subtree, Quest parent, ActionStage stage)
        {
            // 基底クラス
            base.ReadXml(subtree, parent, stage);

            string name = string.Empty;
            string value = string.Empty;
            try
            {
                subtree.MoveToContent();
                // Each element's text is read by one extra Read after the element node. For
                // example, <stagename>stage2</stagename> sets _stageName to stage2, and unknown
                // names are only logged.
                while (subtree.Read())
                {
                    if (subtree.NodeType != XmlNodeType.Element)
                    {
                        continue;
                    }

                    name = subtree.Name;
                    subtree.Read();
                    value = subtree.Value;

                    switch (name)
                    {
                        case "stagename":
                            _stageName = value;
                            break;
                        case "donotwaitforfinish":
                            // Accepts true/false in any case. Other text throws, and ReadXml then
                            // returns false.
                            DoNotWaitForFinish = Convert.ToBoolean(value);
                            break;
                        default:
                            Debug.LogFormat("Unknown parameter: {0}:{1}", name, value);
                            break;

                    }
                }

                return true;
            }
            catch (Exception e)
            {
                Debug.LogError(e.Message);
                Debug.LogErrorFormat("{0} {1}", name, value);
            }

            return false;
        }
    }
}
