/*
 * Smooths a unit's motion between server samples by playing them back 0.15 s behind real time.
 * UpdatePosition converts each sample to seconds relative to the first one and pairs it with a
 * z-rotation built from lookAt. It pushes the result onto the front of a 20-slot buffer, dropping
 * the oldest. Update measures local time since the first sample arrived, subtracts the delay, and
 * blends the two buffered samples around that moment into the transform's position and aniRoot's
 * rotation. When playback reaches or passes the newest sample, it eases toward that sample each
 * frame instead. Init must run before any sample arrives, because both methods use aniRoot.
 */
using UnityEngine;
using Core.Game.Network.Arena;

namespace Scripts.Scenes.Battle.States.Views.ViewMoves {
    public class CubicInterpolateMoveController : BaseMoveController {
        /// <summary>
        /// One buffered sample: seconds since the first sample, world position, and aniRoot
        /// rotation.
        /// </summary>
        internal struct State {
            internal double timestamp;
            internal Vector3 pos;
            internal Quaternion rot;
        }

        // Buffer with at least the last 2 states
        const int BUFFER_POINTS = 20;
        State[] bufferStates = new State[BUFFER_POINTS];
        int timestampCount; // How many states are currently buffered 

        // How far back in time we should be interpolating from the latest server state.
        double interpolationDelay = 0.15;
        Vector3 lastPos;
        /// <summary>
        /// Server time in seconds of the first sample; stored timestamps are offsets from it, so
        /// they line up with elapsed local time counted from firstTime.
        /// </summary>
        double firstTimestamp;
        float firstTime;
        Transform aniRoot;
        bool inverseForMe;

        public override void UpdatePosition(long timestamp, Vector3 pos, Vector2Dto lookAt) {
            double currentTimestamp = timestamp / 1000.0;

            if (firstTimestamp == 0) {
                firstTimestamp = currentTimestamp;
                firstTime = Time.time;
                // The model is shown only once the first sample has arrived.
                aniRoot.gameObject.SetActive(true);
            }

            // Shift every slot one step older; slot 0 holds the newest sample, and whatever sat in
            // the last slot is lost.
            for (int i = bufferStates.Length - 1; i >= 1; i--) {
                bufferStates[i] = bufferStates[i - 1];
            }

            if (inverseForMe) {
                lookAt.x = -lookAt.x;
                lookAt.y = -lookAt.y;
            }

            Quaternion rotation = Quaternion.identity;
            // The angle in degrees is the negated atan2 of lookAt, so (1,0) gives 0 and (0,1)
            // gives -90; the inversion above turns it by 180.
            rotation.eulerAngles = new Vector3(0, 0, (-Mathf.Atan2((float)lookAt.y, (float)lookAt.x)) * Mathf.Rad2Deg);

            bufferStates[0] = new State {
                timestamp = currentTimestamp - firstTimestamp,
                pos = pos,
                rot = rotation
            };

            // Counts real samples up to the buffer size, so the playback loop reads no more slots
            // than have been filled.
            timestampCount = Mathf.Min(timestampCount + 1, bufferStates.Length);

            for (int j = 0; j < timestampCount - 1; j++) {
                if (bufferStates[j].timestamp < bufferStates[j + 1].timestamp) {
                    Debug.Log("State inconsistent");
                }
            }
        }

        void Update() {
            lastPos = transform.position;

            double interpolationTime = Time.time - firstTime;
            double currInterpolationValue = interpolationTime - interpolationDelay;

            // With nothing buffered yet, the loop below does not run and the transform is left
            // unchanged.
            if (bufferStates[0].timestamp > currInterpolationValue) {
                for (int i = 0; i < timestampCount; i++) {
                    // Walks from newest to oldest to find the first sample at or before the
                    // playback time, falling back to the oldest buffered one.
                    if (bufferStates[i].timestamp <= currInterpolationValue || i == timestampCount - 1) {
                        // The state one slot newer than the best playback state
                        State rhs = bufferStates[Mathf.Max(i - 1, 0)];
                        // The best playback state
                        State lhs = bufferStates[i];

                        // Use the time between the two slots to determine if interpolation is necessary
                        double length = (rhs.timestamp - lhs.timestamp);
                        float t = 0.0F;
                        if (length > 0.0001) {
                            // For example, lhs at 1.00 s, rhs at 1.10 s and playback at 1.05 s
                            // give t = 0.5; a negative t from the oldest-slot fallback is clamped
                            // to 0 by Lerp.
                            t = (float)((currInterpolationValue - lhs.timestamp) / length);
                        }

                        // if t=0 => lhs is used directly
                        SetCurPos(Vector3.Lerp(lhs.pos, rhs.pos, t), Quaternion.Lerp(lhs.rot, rhs.rot, t));
                        return;
                    }
                }
            }
            else {
                var latest = bufferStates[0];
                // Eases toward the newest sample; at 60 fps each frame covers 20/60, about a
                // third, of the remaining gap.
                Vector3 mypos = Vector3.Lerp(transform.position, latest.pos, Time.deltaTime * 20f);
                Quaternion rot = Quaternion.Lerp(aniRoot.rotation, latest.rot, Time.deltaTime * 20f);
                SetCurPos(mypos, rot);
            }
        }

        private void SetCurPos(Vector3 pos, Quaternion rot) {
            transform.position = pos;
            aniRoot.rotation = rot;
        }

        /// <summary>
        /// Seeds slot 0's rotation at 90 degrees, or -90 when inverted, before any sample arrives.
        /// </summary>
        public override void Init(Transform aniRoot, bool inverseForMe) {
            this.inverseForMe = inverseForMe;
            this.aniRoot = aniRoot;

            Vector2 dir2d = new Vector2(0f, inverseForMe ? -1 : 1);
            Quaternion rotation = Quaternion.identity;
            rotation.eulerAngles = new Vector3(0, 0, Mathf.Atan2(dir2d.y, dir2d.x) * Mathf.Rad2Deg);

            bufferStates[0].rot = rotation;
        }

        protected override void Start() {
            base.Start();

            // Seeds slot 0 with the current position, so the easing branch holds the unit in place
            // until samples arrive.
            bufferStates[0].pos = transform.position;
            bufferStates[0].rot = Quaternion.identity;
        }
    }
}
