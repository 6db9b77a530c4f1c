/*
 * Cutscene step that unlocks one story photo in the journal, with the photo id taken from its XML
 * parameters. It works like the friend-unlock step: ReadXml fills the id, then Start unlocks and
 * finishes at once, and ForceFinish repeats the unlock so a force-finished step still grants the
 * photo.
 */
using Assets.Scripts.Quests;
using System;
using System.Xml;
using UnityEngine;
namespace Assets.Scripts.Cutscene
{
    /// <summary>
    /// アクション：ジャーナルのストーリー写真を解放する(ストーリーイベント終了時)
    /// </summary>
    internal class ActionUnlockStoryPhoto : ActionBase
    {
        /// <summary>
        /// Assigned only by the photoid element. If that element is missing, it stays null and null
        /// is what UnlockStoryPhoto receives.
        /// </summary>
        private string _photoId;


        /// <summary>
        /// 開始
        /// </summary>
        public override void Start()
        {
            base.Start();

            // 解放
            UnlockStoyPhoto();
            // No waiting state exists; the step completes within Start.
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
            UnlockStoyPhoto();

            // The unlock is requested before base.ForceFinish. After a normal Start, this is a
            // repeat call with the same id.
            base.ForceFinish();
        }

        /// <summary>
        /// ジャーナルのストーリー写真を解放する
        /// </summary>
        private void UnlockStoyPhoto()
        {
            MonoSingleton<GameController>.Instance.Journal.UnlockStoryPhoto(_photoId);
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
                // The loop visits every element in the subtree. For each one, it reads forward one
                // node to take the text content. For example, <photoid>p3</photoid> gives name
                // photoid and value p3. Unrecognised names are logged and skipped rather than
                // failing the read.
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
                        case "photoid":
                            _photoId = value;
                            break;
                        case "donotwaitforfinish":
                            // Text other than true/false (case-insensitive) throws a
                            // FormatException. The catch then makes ReadXml return false.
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
                // Any exception while reading is logged together with the last name and value
                // seen, and the method reports failure.
                Debug.LogError(e.Message);
                Debug.LogErrorFormat("{0} {1}", name, value);
            }

            return false;
        }
    }
}
