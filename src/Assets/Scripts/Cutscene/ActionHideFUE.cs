/*
 * Cutscene step that hides the first-time tutorial overlay for one stage. ReadXml stores the stage
 * name. Start then looks up the shared "GameFUE" window, asks it to unload that stage's overlay
 * and finishes immediately. ForceFinish does the same unload after the base call.
 */
using Assets.Scripts.Quests;
using System;
using System.Xml;
using UnityEngine;
namespace Assets.Scripts.Cutscene
{
    /// <summary>
    /// アクション：FUEを隠す
    /// </summary>
    internal class ActionHideFUE : ActionBase
    {
        private string _stageName;

        /// <summary>
        /// Fetched again on every HideFUE call rather than cached, so it always refers to the
        /// window registered under "GameFUE" at that moment.
        /// </summary>
        private UIGameFUEWindow _fueWindow;

        public override void Start()
        {
            base.Start();

            HideFUE();
            Finish();
        }

        public override void ForceFinish()
        {
            // Here the base force-finish runs first and the unload after, which is the reverse of
            // the journal-unlock steps.
            base.ForceFinish();

            HideFUE();
        }

        public void HideFUE()
        {
            _fueWindow = UIMainController.Instance.GetWindow<UIGameFUEWindow>("GameFUE");
            // The stage name comes only from the stagename element. If the script omits it, null
            // is passed to UnloadFUE.
            _fueWindow.UnloadFUE(_stageName);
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
                // Reads each element name, then advances one node to its text. For example,
                // <stagename>stage1</stagename> sets _stageName to stage1.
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
                            // Throws on anything other than true/false, which makes ReadXml log
                            // and return false.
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
