/*
 * Cut-scene step that unlocks one fragment of a historical photo in the journal and finishes at
 * once; ForceFinish unlocks it too. Parameters: <photoid>, <fragmentid>, <donotwaitforfinish>.
 */
using System;
using System.Xml;
using Assets.Scripts.Quests;
using UnityEngine;

namespace Assets.Scripts.Cutscene
{
    public class ActionUnlockPhotoFragment : ActionBase
    {
        /// <summary>
        /// Both ids are passed to the journal as read, and ReadXml requires neither of them.
        /// </summary>
        private string _photoId;
        private string _fragmentId;

        public override void Start()
        {
            base.Start();
            GameController.Instance.Journal.UnlockHistoricalPhotoFragment(_photoId, _fragmentId);
            // The unlock and Finish both happen inside Start, so ActionStage.Advance, which checks
            // IsFinished right after Start, can move on in the same call.
            Finish();
        }

        public override void ForceFinish()
        {
            // The unlock comes before base.ForceFinish, so a skipped cut-scene still grants the
            // fragment.
            GameController.Instance.Journal.UnlockHistoricalPhotoFragment(_photoId, _fragmentId);
            base.ForceFinish();
        }

        public override bool ReadXml(XmlReader subtree, Quest parent, ActionStage stage)
        {
            base.ReadXml(subtree, parent, stage);

            string name = string.Empty;
            string value = string.Empty;
            try
            {
                // MoveToContent places the reader on the action element, and each Read walks its
                // children. The Read after a name steps onto its text node.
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
                        case "fragmentid":
                            _fragmentId = value;
                            break;
                        case "donotwaitforfinish":
                            // Convert.ToBoolean throws on anything but "true"/"false" text. The
                            // catch then logs it, and ReadXml returns false.
                            DoNotWaitForFinish = Convert.ToBoolean(value);
                            break;
                        default:
                            Debug.LogFormat("Unknown parameter: {0}:{1}", name, value);
                            break;
                    }
                }

                // Success whatever parameters were found; unknown names are only logged.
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
