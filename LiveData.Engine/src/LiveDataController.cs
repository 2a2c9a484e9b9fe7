/*
 * Serves a WebSocket endpoint for live view data. After the upgrade, each message passed to the
 * MaintainConnectionAsync handler is parsed as a ClientMessage. Its token is checked by
 * IJwtTokenService.IsAllowed, which fills the session and user ids by reference. The socket is
 * then subscribed to the requested view through ISubscriptionManager. When the connection loop
 * ends, the socket is unsubscribed if a session id was ever obtained.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System.Net.WebSockets;
using System.Text.Json;
using LiveData.Engine.Extensions;
using LiveData.Engine.Models;
using ScadaWeb.Abstractions;
using Microsoft.AspNetCore.Authorization;

namespace LiveData.Engine
{
    /// <summary>
    /// Контроллер, предоставляющий доступ к актуальным данным из SCADA через WebSocket соединение
    /// </summary>
    [Route("[controller]")]
    public class LiveDataController : ControllerBase
    {
        /// <summary>
        /// Сервис SCADA авторизации
        /// </summary>
        private readonly IJwtTokenService _jwtTokenService;
        private readonly ISubscriptionManager _subscriptionManager;
        /// <summary>
        /// Конструктор контроллера, для создания экземпляра контроллера
        /// </summary>
        /// <param name="serviceProvider">Провайдер сервисов</param>
        /// <param name="jwtTokenService">Сервис проверки токенов</param>
        /// <param name="subscriptionManager">Менеджер подписок</param>
        /// <param name="accessRightsControl">Контроль прав доступа</param>
        public LiveDataController(IServiceProvider serviceProvider, IJwtTokenService jwtTokenService, ISubscriptionManager subscriptionManager, IAccessRightsControl accessRightsControl)
        {
            _jwtTokenService = jwtTokenService;
            _subscriptionManager = subscriptionManager;
        }

        /// <summary>
        /// Anonymous access lets the upgrade through; authorization is done per message, using the
        /// token carried in the message body.
        /// </summary>
        [AllowAnonymous]
        [ApiExplorerSettings(IgnoreApi = true)]
        public async Task HandleWebSocketRequest()
        {
            // Plain HTTP requests get status 400, and no socket is accepted.
            if (!HttpContext.WebSockets.IsWebSocketRequest)
            {
                HttpContext.Response.StatusCode = StatusCodes.Status400BadRequest;
                return;
            }

            var webSocket = await HttpContext.WebSockets.AcceptWebSocketAsync();
            // These are declared outside the handler so that IsAllowed can fill them by reference
            // and the finally block can see whether any message produced a session.
            string sessionId = null;
            string userId = null;

            try
            {
                await webSocket.MaintainConnectionAsync(
                    async (message) =>
                    {
                        var clientMessage = JsonSerializer.Deserialize<ClientMessage>(message);
                        if (!_jwtTokenService.IsAllowed(clientMessage.Token, ref sessionId, ref userId))
                        {
                            await webSocket.CloseAsync(WebSocketCloseStatus.PolicyViolation, "Unauthorized", CancellationToken.None);
                            return;
                        }

                        // The user id must be an integer string: "42" passes, while "abc" closes
                        // the socket as Unauthorized.
                        if (!int.TryParse(userId, out var id))
                        {
                            await webSocket.CloseAsync(WebSocketCloseStatus.PolicyViolation, "Unauthorized", CancellationToken.None);
                            return;
                        }

                        // This runs for every authorized message, so each further message leads to
                        // another subscription call for whatever view id it names.
                        await _subscriptionManager.OnClientSubscribedAsync(clientMessage.ViewId, webSocket, sessionId);

                        return;
                    }
                );
            }
            finally
            {
                // sessionId stays null until IsAllowed assigns it, so a socket that never
                // presented a token skips unsubscription.
                if (sessionId != null)
                {
                    await _subscriptionManager.OnClientUnsubscribedAsync(webSocket);
                }
            }
        }
    }
}
