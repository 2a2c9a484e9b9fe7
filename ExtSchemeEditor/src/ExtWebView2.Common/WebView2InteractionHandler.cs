using ExtWebView2.Common.Attributes;
using Microsoft.Web.WebView2.Core;
using Scada.Admin.Extensions.ExtSchemeEditor.Models;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace ExtWebView2.Common
{
    /// <summary>
    /// Speaks with the page hosted in WebView2. The page posts {id, actionType, payload}; the handler calls
    /// its [WebMessageMethod] method named by actionType, with the payload as the argument. The handler posts
    /// {id, actionType, payload, messageState} to the page, actionType naming what is sent.
    /// </summary>
    public abstract class WebView2InteractionHandler : IDisposable
    {
        /// <summary>
        /// actionType of the message that tells the page of an error.
        /// </summary>
        public const string ErrorAction = "Error";

        private static readonly JsonSerializerOptions JsonOptions = new(JsonSerializerDefaults.Web)
        {
            Converters = { new JsonStringEnumConverter() }
        };

        /// <summary>
        /// The browser core that the handler is registered with, null before registration and after disposal.
        /// </summary>
        public CoreWebView2? WebView { get; private set; }

        internal void Attach(CoreWebView2 core)
        {
            Detach();
            WebView = core;
            core.WebMessageReceived += WebView_WebMessageReceived;
        }

        private void Detach()
        {
            if (WebView != null)
            {
                WebView.WebMessageReceived -= WebView_WebMessageReceived;
                WebView = null;
            }
        }

        private void WebView_WebMessageReceived(object? sender, CoreWebView2WebMessageReceivedEventArgs e)
        {
            ReceiveMessage(e.WebMessageAsJson);
        }

        /// <summary>
        /// Handles a message that the page has posted, given as JSON.
        /// </summary>
        public void ReceiveMessage(string messageJson)
        {
            try
            {
                Request<JsonElement> request = JsonSerializer.Deserialize<Request<JsonElement>>(messageJson, JsonOptions)
                    ?? throw new JsonException("Empty web message.");
                MethodInfo method = FindMethod(request.ActionType)
                    ?? throw new MissingMethodException(GetType().Name, request.ActionType);
                ParameterInfo[] parameters = method.GetParameters();
                object?[] args = new object?[parameters.Length];

                if (parameters.Length > 0 && request.Payload.ValueKind is not (JsonValueKind.Undefined or JsonValueKind.Null))
                    args[0] = request.Payload.Deserialize(parameters[0].ParameterType, JsonOptions);

                method.Invoke(this, args);
            }
            catch (TargetInvocationException ex) when (ex.InnerException != null)
            {
                OnError(ex.InnerException);
            }
            catch (Exception ex)
            {
                OnError(ex);
            }
        }

        private MethodInfo? FindMethod(string? actionType)
        {
            return string.IsNullOrEmpty(actionType) ? null : GetType()
                .GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .FirstOrDefault(m => m.Name == actionType && m.IsDefined(typeof(WebMessageMethodAttribute), true));
        }

        /// <summary>
        /// Posts the payload to the page; actionType is the name of the calling method unless given.
        /// </summary>
        protected void PostMessage<T>(T payload, [CallerMemberName] string actionType = "")
        {
            PostMessage(payload, actionType, MessageState.Success);
        }

        private void PostMessage<T>(T payload, string actionType, MessageState state)
        {
            var message = new Message<T>
            {
                Id = Guid.NewGuid().ToString(),
                ActionType = actionType,
                Payload = payload,
                MessageState = state
            };
            PostWebMessage(JsonSerializer.Serialize(message, JsonOptions));
        }

        /// <summary>
        /// Sends a serialized message to the page.
        /// </summary>
        protected virtual void PostWebMessage(string messageJson)
        {
            WebView?.PostWebMessageAsJson(messageJson);
        }

        /// <summary>
        /// Called when a message from the page cannot be handled; tells the page of the error.
        /// </summary>
        protected virtual void OnError(Exception ex)
        {
            PostMessage(ex.Message, ErrorAction, MessageState.Error);
        }

        /// <summary>
        /// Stops listening to the page.
        /// </summary>
        public void Dispose()
        {
            Detach();
        }
    }
}
