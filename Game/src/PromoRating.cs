/*
 * Draws an IMGUI panel for the rating object fetched from the client each time the component is
 * enabled. The panel has a Back button that disables the component. When a rating object exists,
 * it also shows Rate, Show Prompt and Reset buttons and a Was Rated line that is read again every
 * frame. Disabling drops the reference, and because PromoTester hides its menu only while this
 * panel is enabled, that menu returns once Back is pressed.
 */
using System;
using UnityEngine;

using EvneNor.Bridge.API;

public class PromoRating : MonoBehaviour
{
    private bool HasRating { get { return Rating != null; } }

    private void OnEnable()
    {
        Rating = EvneNorClient.Rating;
    }

    private void OnDisable()
    {
        Rating = null;
    }

    private void OnGUI()
    {
        // Controls markup
        int padding = 10;

        int mainX = padding;
        int mainY = padding;
        int controlWidth = 140;
        int controlHeight = Input.mousePresent ? 40 : 80;
        int gap = 10;

        int verticalStep = controlWidth + gap;
        int lineHeight = (int)(GUI.skin.label.lineHeight + GUI.skin.label.margin.vertical + 0.5f);
        
        // Back to main window.
        if (GUI.Button(new Rect(mainX, mainY, controlWidth, controlHeight), "Back"))
        {
            enabled = false;
        }

        // Dialog rect:
        var targetRect = new Rect();
        // Three buttons side by side: 3 × 140 + 2 × 10 gaps + 2 × 10 padding = 460.
        targetRect.width = controlWidth * 3 + gap * 2 + padding * 2;
        targetRect.height = controlHeight + gap + padding * 2 + lineHeight;

        // Status Rect
        var statusRect = new Rect();
        statusRect.width = targetRect.width - padding * 2;
        statusRect.height = lineHeight;
        statusRect.x = padding;
        statusRect.y = padding;

        // WasRated Rect
        var wasRatedRect = new Rect();
        wasRatedRect.width = targetRect.width - padding * 2;
        wasRatedRect.height = lineHeight + padding * 2;
        wasRatedRect.x = padding;
        wasRatedRect.y = targetRect.height + padding;

        // Grows the dialog to end one padding below the Was Rated label; with 40-high buttons and
        // a 20-pixel line, the start height of 90 puts that label at y 100 to 140, giving a final
        // height of 150.
        targetRect.height = wasRatedRect.yMax + padding;
        targetRect.x = (Screen.width - targetRect.width) / 2;
        targetRect.y = (Screen.height - targetRect.height) / 2;

        // Fits the dialog plus a margin to the screen; at 1280 × 720 with a 460 × 150 dialog,
        // xratio is 1280 / 610 ≈ 2.1 and yratio 720 / 210 ≈ 3.4, so the smaller 2.1 is used and
        // the aspect ratio is kept.
        float xratio = Screen.width / (targetRect.width + padding * 15);
        float yratio = Screen.height / (targetRect.height + padding * 6);

        float ratio = Math.Min(xratio, yratio);

        var center = new Vector3((targetRect.xMax + targetRect.xMin) * 0.5f, (targetRect.yMax + targetRect.yMin) * 0.5f, 0.0f);
        // Translate by minus the centre, scale, translate back, so the scaling happens around the
        // dialog centre and the dialog stays centred on screen.
        GUI.matrix = Matrix4x4.TRS(center, Quaternion.identity, Vector3.one) *
                     Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(ratio, ratio, 1.0f)) *
                     Matrix4x4.TRS(-center, Quaternion.identity, Vector3.one);

        if (HasRating)
        {
            var labelStyle = new GUIStyle(GUI.skin.box);
            labelStyle.alignment = TextAnchor.MiddleCenter;

            GUI.BeginGroup(targetRect, string.Empty, "box");
            GUI.Label(statusRect, "Rating", labelStyle);

            mainX = padding;
            mainY = padding + lineHeight + padding * 2;

            // Positions are relative to the group; stepping by 150 puts the buttons at x 10, 160
            // and 310, the last ending at 450 inside the 460-wide box.
            if (GUI.Button(new Rect(mainX, mainY, controlWidth, controlHeight), "Rate"))
            {
                Rate();
            }

            if (GUI.Button(new Rect(mainX + verticalStep, mainY, controlWidth, controlHeight), "Show Prompt"))
            {
                ShowPrompt();
            }

            if (GUI.Button(new Rect(mainX + verticalStep * 2, mainY, controlWidth, controlHeight), "Reset"))
            {
                ResetRating();
            }

            GUI.Label(wasRatedRect, "Was Rated: " + (Rating.WasRated ? "Yes" : "No"), labelStyle);

            GUI.EndGroup();
        }
        else
        {
            GUI.Label(targetRect, "Rating is not available.", "box");
        }
    }

    private void Rate()
    {
        Rating.Rate();
    }

    private void ShowPrompt()
    {
        Rating.ShowRatePrompt();
    }

    private void ResetRating()
    {
        Rating.Reset();
    }

    private IRating Rating;
}
