/*
 * Splits the text of the TextMesh on the same object into one TextMesh per letter or per word,
 * lays the pieces out left to right from this object's position, and builds a parallel action that
 * makes them appear one after another. Start reads the text and calls Init. Init first creates and
 * parents the pieces, then puts each piece in a hidden starting state and queues a delayed
 * interpolation back to its laid-out state, and finally destroys the original TextMesh component.
 * Piece i starts after timeBetweenUnits * i seconds, so with 0.1 the third piece starts at 0.2.
 * The built action is kept in m_appearAction.
 */
using System.Collections.Generic;
using UnityEngine;

namespace lemon.flat {
    public class AnimatedText : MonoBehaviour {
        /// <summary>
        /// Replaced in Start by the text of the TextMesh on this object.
        /// </summary>
        private string m_text = "Animated text";
        private TextMesh m_myTextMesh;
        /// <summary>
        /// World-space width used for a space character in letter mode, and added between words in
        /// word mode.
        /// </summary>
        private float m_spaceSeparation = 0.125f;
        public enum AnimationUnit { WordByWord, LetterByLetter }
        public AnimationUnit animationUnit;
        public enum AnimationType { Fade, Hinge, Scale }
        public AnimationType animationType;
        /// <summary>
        /// World-space offset: in Fade and Scale each piece slides from its laid-out position plus
        /// this offset back to the laid-out position; in Hinge it is the look direction of the
        /// starting rotation.
        /// </summary>
        public Vector3 transitionMovement;
        public float transitionTimePerUnit;
        public float timeBetweenUnits;
        public Ease transitionEase;
        /// <summary>
        /// Pieces in text order, so index i also sets the start delay of piece i.
        /// </summary>
        List<TextMesh> m_textMeshes;
        ActionParallelList m_appearAction;

        void Start() {
            // A TextMesh on the same GameObject is required; it also serves as the template cloned
            // for every piece.
            m_myTextMesh = GetComponent<TextMesh>();
            m_text = m_myTextMesh.text;
            Init();
        }

        public void Init() {
            // Sliced text
            m_textMeshes = new List<TextMesh>();
            switch (animationUnit) {
                // Each non-space character becomes its own piece, and the cursor advances by that
                // piece's rendered width. A space creates no piece and only advances the cursor by
                // m_spaceSeparation.
                case AnimationUnit.LetterByLetter:
                    Vector3 position = transform.position;
                    for (int i = 0; i < m_text.Length; ++i) {
                        if (m_text[i] != ' ') {
                            TextMesh tm = InitTextMesh(string.Empty + m_text[i], position);
                            m_textMeshes.Add(tm);
                            // The clone is left-anchored, so after this advance the next piece
                            // starts where this one ends.
                            position += Vector3.right * tm.GetComponent<Renderer>().bounds.size.x;
                        }
                        else {
                            position += Vector3.right * m_spaceSeparation;
                        }
                    }
                    break;
                case AnimationUnit.WordByWord:
                    Vector3 iniPos = transform.position;
                    int previousIndex = 0;
                    bool end = false;
                    // Each pass takes the text up to the next space as a word, and the text after
                    // the last space ends the loop. For example, "Hi all" gives "Hi" (index 2,
                    // previousIndex 3) and then "all" (IndexOf returns -1). Consecutive or
                    // trailing spaces yield empty words, which still add the gap.
                    while (!end) {
                        int pindex = previousIndex;
                        int index = m_text.IndexOf(' ', pindex);
                        previousIndex = index + 1;
                        string str = string.Empty;
                        if (index == -1) {
                            str = m_text.Substring(pindex);
                            end = true;
                        }
                        else {
                            str = m_text.Substring(pindex, (index - pindex));
                        }
                        TextMesh tm = InitTextMesh(str, iniPos);
                        m_textMeshes.Add(tm);
                        // The next word starts after this word's width plus the gap.
                        iniPos += Vector3.right * (tm.GetComponent<Renderer>().bounds.size.x + m_spaceSeparation);
                    }
                    break;
            }

            for (int i = 0; i < m_textMeshes.Count; ++i) {
                // Pieces were placed in world space first and then parented, so they keep their
                // positions and move with this object afterwards.
                m_textMeshes[i].transform.parent = transform;
            }

            // Inittialization animation
            m_appearAction = new ActionParallelList();
            switch (animationType) {
                case AnimationType.Fade:
                    // The original color, including its alpha, is the fade target, and pieces
                    // start with the same RGB at zero alpha.
                    Color startColor = m_myTextMesh.color;
                    Color zeroAlphaColor = new Color(startColor.r, startColor.g, startColor.b, 0);
                    for (int i = 0; i < m_textMeshes.Count; ++i) {
                        TextMeshColorInterpolation fadeAction = new TextMeshColorInterpolation(m_textMeshes[i], zeroAlphaColor, startColor, transitionTimePerUnit, transitionEase);
                        m_appearAction.Add(new DelayedAction(fadeAction, timeBetweenUnits * i));
                        // Set now so that every piece starts hidden before its delayed fade
                        // begins.
                        m_textMeshes[i].color = zeroAlphaColor;

                        Vector3 startPosition = m_textMeshes[i].transform.position;
                        Vector3 endPosition = startPosition + transitionMovement;
                        // Slides from the offset position back to the laid-out one. Both are world
                        // positions taken from transform.position, and useLocalValues is turned
                        // off to match.
                        PositionInterpolation hingeAction = new PositionInterpolation(m_textMeshes[i].transform, endPosition, startPosition, transitionTimePerUnit, transitionEase);
                        hingeAction.useLocalValues = false;
                        m_appearAction.Add(new DelayedAction(hingeAction, timeBetweenUnits * i));
                    }
                    break;
                case AnimationType.Hinge:
                    Quaternion normalRotation = Quaternion.identity;
                    // The starting rotation faces along transitionMovement, with world forward as
                    // up, and each piece turns back to identity.
                    Quaternion hingeRotaion = Quaternion.LookRotation(transitionMovement, Vector3.forward);
                    for (int i = 0; i < m_textMeshes.Count; ++i) {
                        RotationInterpolation hingeAction = new RotationInterpolation(m_textMeshes[i].transform, hingeRotaion, normalRotation, transitionTimePerUnit, transitionEase);
                        m_appearAction.Add(new DelayedAction(hingeAction, timeBetweenUnits * i));
                        m_textMeshes[i].transform.rotation = hingeRotaion;
                    }
                    break;
                case AnimationType.Scale:
                    Vector3 normalScale = Vector3.one;
                    // Pieces grow from 0.001 to unit local scale while also sliding in as in Fade.
                    Vector3 zeroScale = Vector3.one * 0.001f;
                    for (int i = 0; i < m_textMeshes.Count; ++i) {
                        ScaleInterpolation scaleAction = new ScaleInterpolation(m_textMeshes[i].transform, zeroScale, normalScale, transitionTimePerUnit, transitionEase);
                        m_appearAction.Add(new DelayedAction(scaleAction, timeBetweenUnits * i));
                        m_textMeshes[i].transform.localScale = zeroScale;
                        Vector3 startPosition = m_textMeshes[i].transform.position;
                        Vector3 endPosition = startPosition + transitionMovement;
                        PositionInterpolation hingeAction = new PositionInterpolation(m_textMeshes[i].transform, endPosition, startPosition, transitionTimePerUnit, transitionEase);
                        hingeAction.useLocalValues = false;
                        m_appearAction.Add(new DelayedAction(hingeAction, timeBetweenUnits * i));
                    }
                    break;
            }

            // Removes only this object's TextMesh component; the clones made above keep their own.
            // Init depends on this component, so it can run only once per object.
            Destroy(m_myTextMesh);
        }

        /// <summary>
        /// Clones the whole template GameObject at a world position and removes the copied
        /// AnimatedText, so that only the original splits the text. The MiddleLeft anchor makes the
        /// position mark the left edge of the clone's text.
        /// </summary>
        TextMesh InitTextMesh(string newText, Vector3 position) {
            TextMesh tm = Instantiate(m_myTextMesh, position, Quaternion.identity);
            Destroy(tm.gameObject.GetComponent<AnimatedText>());
            tm.text = newText;
            tm.anchor = TextAnchor.MiddleLeft;
            tm.name = "AnimText(" + newText + ")";
            return tm;
        }
    }
}
