/*
 * Cutscene step that unlocks one friend entry in the player's journal, using a friend id read from
 * the step's XML parameters. ReadXml must run first so the id is set. Start unlocks the entry and
 * finishes in the same call, so the step never waits across frames. ForceFinish does the same
 * unlock, so the entry is still granted when the step is force-finished.
 */
using Assets.Scripts.Quests;
using System;
using System.Xml;
using UnityEngine;

namespace Assets.Scripts.Cutscene
{
    /// <summary>
    /// アクション：ジャーナルの友達を解放する(ストーリーイベント終了時)
    /// </summary>
    class ActionUnlockJournalFriend : ActionBase
    {
        /// <summary>
        /// Set only by the friendid element in ReadXml. If the script omits it, it stays null and
        /// null is passed to the journal unlock.
        /// </summary>
        private string _friendId;

        /// <summary>
        /// 開始
        /// </summary>
        public override void Start()
        {
            base.Start();

            // 解放
            UnlockJournalFriend();
            // Finishing straight after the unlock makes this an instant step with nothing to wait
            // for.
            Finish();
        }

        /// <summary>
        /// 終了
        /// </summary>
        public override void Finish()
        {
            base.Finish();
        }

        /// <summary>
        /// 強制終了
        /// </summary>
        public override void ForceFinish()
        {
            // 解放
            UnlockJournalFriend();

            // The unlock comes before the base call. If Start already ran, this calls the unlock a
            // second time with the same id.
            base.ForceFinish();
        }

        /// <summary>
        /// ジャーナルの友達を解放する
        /// </summary>
        private void UnlockJournalFriend()
        {
            MonoSingleton<GameController>.Instance.Journal.UnlockJournalFriend(_friendId);
        }

        /// <summary>
        /// XMLの読み込み
        /// </summary>
        /// <param name="subtree">サブツリー</param>
        /// <param name="parent">親のクエスト</param>
        /// <param name="stage">親のステージ</param>
        /// <returns>成否</returns>
        public override bool ReadXml(XmlReader subtree, Quest parent, ActionStage stage)
        {
            // 基底クラス
            base.ReadXml(subtree, parent, stage);

            string name = string.Empty;
            string value = string.Empty;
            try
            {
                // Each child element is read as a name followed by its text: one extra Read moves
                // from the element to its text node, whose Value is the parameter. For example,
                // <friendid>f01</friendid> sets _friendId to f01.
                subtree.MoveToContent();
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
                        case "friendid":
                            _friendId = value;
                            break;
                        case "donotwaitforfinish":
                            // Convert.ToBoolean accepts only "true" or "false" in any case. Other
                            // text throws, and the catch below turns that into a false return.
                            DoNotWaitForFinish = Convert.ToBoolean(value);
                            break;
                        default:
                            Debug.LogFormat("Unknown parameter: {0} : {1}", name, value);
                            break;
                    }
                }

                return true;
            }
            catch (Exception e)
            {
                // A parse failure logs the message and the last name/value pair that was read,
                // then falls through to return false.
                Debug.LogError(e.Message);
                Debug.LogErrorFormat("{0} {1}", name, value);
            }

            return false;
        }
    }
}
