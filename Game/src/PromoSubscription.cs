/*
 * Draws an IMGUI panel for one subscription flow, newsletter or tell-a-friend, chosen by the
 * public Type field when the component is enabled. OnEnable fetches the matching ISubscription
 * from the client and registers a Handler. Send and Reset start an operation whose outcome arrives
 * through the Handler callbacks. Meanwhile Working greys out both buttons, and the callbacks write
 * a Status text and clear Working when the operation ends. OnDisable unregisters and resets that
 * state, so each enable starts fresh.
 */
using System;
using UnityEngine;

using EvneNor.Bridge.API;

public class PromoSubscription : MonoBehaviour
{
	public enum SubscriptionType
	{
		Newsletter,
		TellAFriend
	}

    private bool HasSubscription { get { return Subscription != null; } }

    public SubscriptionType Type;

    private void OnEnable()
    {
        EventHandler = new Handler(this);
        // Type is read only here, so changing it while enabled has no effect until the next
        // enable; any other enum value leaves Subscription null and the panel shows the
        // not-available message.
        switch(Type)
        {
            case SubscriptionType.Newsletter:
                {
                    Subscription = EvneNorClient.Newsletter;
                    break;
                }
            case SubscriptionType.TellAFriend:
                {
                    Subscription = EvneNorClient.TellAFriend;
                    break;
                }
            default:
                {
                    Subscription = default(ISubscription);
                    break;
                }
        }

        if(HasSubscription)
        {
            Subscription.AddEventHandler(EventHandler);
        }
    }

    /// <summary>
    /// Unregisters before nulling the fields, since afterwards the instance to remove is gone;
    /// clearing Working keeps the buttons from staying disabled if the panel is closed while an
    /// operation is pending.
    /// </summary>
    private void OnDisable()
    {
        if(HasSubscription)
        {
            Subscription.RemoveEventHandler(EventHandler);
        }
        EventHandler = null;
        Subscription = null;
        Working = false;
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
        if(GUI.Button(new Rect(mainX, mainY, controlWidth, controlHeight), "Back"))
        {
            enabled = false;
        }

        // Dialog rect:
        var targetRect = new Rect();
        targetRect.width = controlWidth * 3 + gap * 2 + padding * 2;
        targetRect.height = controlHeight + gap + padding * 2 + lineHeight;

        // NewsletterType Rect
        var typeRect = new Rect();
        typeRect.width = targetRect.width - padding * 2;
        typeRect.height = lineHeight;
        typeRect.x = padding;
        typeRect.y = padding;

        // WasSent Rect
        var wasSentRect = new Rect();
        wasSentRect.width = targetRect.width - padding * 2;
        wasSentRect.height = lineHeight + padding * 2;
        wasSentRect.x = padding;
        wasSentRect.y = targetRect.height + padding;

        // Status Rect
        var statusRect = new Rect();
        statusRect.width = targetRect.width - padding * 2;
        statusRect.height = lineHeight + padding * 2;
        statusRect.x = padding;
        // Stacked below the initial dialog height: with 40-high buttons and a 20-pixel line, Was
        // Sent spans y 100 to 140, Status 150 to 190, and the dialog ends up 200 high.
        statusRect.y = wasSentRect.yMax + padding;

        targetRect.height = statusRect.yMax + padding;
        targetRect.x = (Screen.width - targetRect.width) / 2;
        targetRect.y = (Screen.height - targetRect.height) / 2;

        // The smaller ratio wins so the whole dialog fits; a 460 × 200 dialog on 1280 × 720 gives
        // 1280 / 610 ≈ 2.1 against 720 / 260 ≈ 2.8, so it scales by 2.1.
        float xratio = Screen.width / (targetRect.width + padding * 15);
        float yratio = Screen.height / (targetRect.height + padding * 6);

        float ratio = Math.Min(xratio, yratio);

        var center = new Vector3((targetRect.xMax + targetRect.xMin) * 0.5f, (targetRect.yMax + targetRect.yMin) * 0.5f, 0.0f);
        GUI.matrix = Matrix4x4.TRS(center, Quaternion.identity, Vector3.one) *
                     Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(ratio, ratio, 1.0f)) *
                     Matrix4x4.TRS(-center, Quaternion.identity, Vector3.one);

        if (HasSubscription)
        {
            var labelStyle = new GUIStyle(GUI.skin.box);
            labelStyle.alignment = TextAnchor.MiddleCenter;

            GUI.BeginGroup(targetRect, string.Empty, "box");
            GUI.Label(typeRect, Type.ToString(), labelStyle);

            mainX = padding;
            mainY = padding + lineHeight + padding * 2;

            // Both buttons are greyed out while an operation is in flight; GUI.enabled is restored
            // before the labels so they always draw normally.
            GUI.enabled = !Working;

            // Two buttons centred in the box: Send spans x 80 to 220 and Reset 240 to 380, leaving
            // 80 on each side of the 460-wide dialog.
            if (GUI.Button(new Rect(mainX + controlWidth /2, mainY, controlWidth, controlHeight), "Send"))
            {
                Send();
            }

            if (GUI.Button(new Rect(mainX + verticalStep * 2 - controlWidth /2, mainY, controlWidth, controlHeight), "Reset"))
            {
                ResetSubscription();
            }

            GUI.enabled = true;

            GUI.Label(wasSentRect, "Was Sent: " + (Subscription.WasSent ? "Yes" : "No"), labelStyle);
            GUI.Label(statusRect, Status, labelStyle);

            GUI.EndGroup();
        }
        else
        {
            GUI.Label(targetRect, Type.ToString() + " subscription is not available.", "box");
        }
    }

    /// <summary>
    /// Working stays true until a Handler callback other than OnWillSend clears it.
    /// </summary>
    private void Send()
    {
        Working = true;
        Subscription.Send();
    }

    private void ResetSubscription()
    {
        Working = true;
        Subscription.Reset();
    }

    /// <summary>
    /// Receives the subscription's callbacks and writes into the owning component through a
    /// WeakReference, so the registration does not by itself keep the component alive; Owner yields
    /// null once the target is collected.
    /// </summary>
    private class Handler : ISubscriptionEventHandler
    {
        public Handler(PromoSubscription owner)
        {
            m_Owner = new WeakReference(owner);
        }

        public void OnSendCancelled()
        {
            Owner.Status = "OnSendCancelled()\nSend operation has been cancelled.";
            Owner.Working = false;
        }

        /// <summary>
        /// Appends the error text when one is given, e.g. error "timeout" ends the status with
        /// "failed with error: timeout".
        /// </summary>
        public void OnSendFailed(string error)
        {
            Owner.Status = "OnSendFailed()\nSend operation failed";
            if (!string.IsNullOrEmpty(error))
            {
                Owner.Status += " with error: " + error;
            }
            else
            {
                Owner.Status += " without explicit error.";
            }
            Owner.Working = false;
        }

        public void OnWasReset()
        {
            Owner.Status = "OnWasReset()\nSubscription was reset.";
            Owner.Working = false;
        }

        public void OnWasSent()
        {
            Owner.Status = "OnWasSent()\nSubscription was sent.";
            Owner.Working = false;
        }

        /// <summary>
        /// Only reports progress and leaves Working set, because a later sent, failed or cancelled
        /// callback ends the operation.
        /// </summary>
        public void OnWillSend()
        {
            Owner.Status = "OnWillSend()\nSubscription will be send.";
        }

        private PromoSubscription Owner { get { return m_Owner.IsAlive ? m_Owner.Target as PromoSubscription : default(PromoSubscription); } }
        private WeakReference m_Owner;
    }

    private ISubscription Subscription;
    private Handler EventHandler; // Save the handler in a class filed to be possible to unsubscribe.
    private string Status = "(unknown status)";
    private bool Working = false;
}
