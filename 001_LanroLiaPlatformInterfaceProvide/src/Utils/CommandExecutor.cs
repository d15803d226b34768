/*
 * Wraps a plugin action or function in a command run by ServiceCommandExecutor.ExecuteFunction and
 * returns an AsyncResult holding the resulting task id. All four overloads share one shape: reject
 * a null delegate, then run it inside a try block that turns success into a complete response and
 * any exception into a fail response. The response then goes to
 * CommandHelper.ValidateOperationResultValue, and its TaskId is returned. The generic overloads
 * carry the function's value in the complete response. The overloads differ only in whether the
 * delegate receives the ICommandExecutionContext and whether it returns a value, so a change to
 * one usually belongs in all four.
 */
using LanroLia.Core.Command.Executors;
using LanroLia.Platform.InterfaceProvider.UpdateManager.Models;
using System;
using System.Runtime.CompilerServices;
using LanroLia.Common.Command;
using LanroLia.Common.DTO;
using LanroLia.Common.Log.Extensions;
using LanroLia.Platform.InterfaceProvider.UpdateManager.Common;
using LanroLia.Common.Log;

namespace LanroLia.Platform.InterfaceProvider.UpdateManager.Utils
{
    /// <summary>
    /// Helps to execute plugin commands.
    /// </summary>
    public static class CommandExecutor
    {
        /// <summary>
        /// Execute command represented by action in safe mode.
        /// </summary>
        /// <param name="command">Command action.</param>
        /// <param name="commandName">Command name.</param>
        /// <returns><see cref="AsyncResult"/></returns>
        public static AsyncResult ExecuteCommandAsync(Action command, [CallerMemberName] string commandName = null)
        {
            // The check runs eagerly, so a null command throws to the caller before anything is
            // submitted.
            if(command == null)
                throw new ArgumentNullException(nameof(command));

            // commandName defaults through CallerMemberName to the calling member; for example, a
            // controller action StartUpdate yields "StartUpdate" unless a name is passed.
            var response = ServiceCommandExecutor.ExecuteFunction(context =>
            {
                try
                {
                    command.Invoke();
                    return CommandResponse.CreateCompleteResponse(DtoOperationResult.Complete());
                }
                catch(Exception exc)
                {
                    // Exceptions from the delegate do not escape the function given to
                    // ExecuteFunction; they become a fail response that carries the exception as
                    // its operation result.
                    return CommandResponse.CreateFailResponseWithOperationResult(exc);
                }
            }, commandName);

            // The response goes through validation before its TaskId is handed back to the caller.
            CommandHelper.ValidateOperationResultValue(response);

            return new AsyncResult(response.TaskId);
        }

        /// <summary>
        /// Execute command with context represented by action in safe mode.
        /// </summary>
        /// <param name="command">Command action.</param>
        /// <param name="commandName">Command name.</param>
        /// <returns><see cref="AsyncResult"/></returns>
        public static AsyncResult ExecuteCommandWithContextAsync(Action<ICommandExecutionContext> command, [CallerMemberName] string commandName = null)
        {
            if(command == null)
                throw new ArgumentNullException(nameof(command));

            var response = ServiceCommandExecutor.ExecuteFunction(context =>
            {
                try
                {
                    // The context is the one that ExecuteFunction supplies for this command run.
                    command.Invoke(context);
                    return CommandResponse.CreateCompleteResponse(DtoOperationResult.Complete());
                }
                catch(Exception exc)
                {
                    return CommandResponse.CreateFailResponseWithOperationResult(exc);
                }
            }, commandName);

            CommandHelper.ValidateOperationResultValue(response);

            return new AsyncResult(response.TaskId);
        }

        /// <summary>
        /// Execute command represented by function in safe mode.
        /// </summary>
        /// <param name="command">Command function.</param>
        /// <param name="commandName">Command name.</param>
        /// <returns><see cref="AsyncResult"/></returns>
        /// <inheritdoc cref="DtoBase"/>
        public static AsyncResult ExecuteCommandAsync<T>(Func<T> command, [CallerMemberName] string commandName = null) where T : class, new()
        {
            // The same eager null check as in the non-generic overloads.
            if(command == null)
                throw new ArgumentNullException(nameof(command));

            var response = ServiceCommandExecutor.ExecuteFunction(context =>
            {
                try
                {
                    // The returned value is wrapped as the payload of the operation result; the
                    // constraint requires T to be a reference type with a public parameterless
                    // constructor.
                    T value = command.Invoke();
                    return CommandResponse.CreateCompleteResponse(DtoOperationResult.Complete(value));
                }
                catch(Exception exc)
                {
                    return CommandResponse.CreateFailResponseWithOperationResult(exc);
                }
            }, commandName);

            CommandHelper.ValidateOperationResultValue(response);

            return new AsyncResult(response.TaskId);
        }
        
        /// <summary>
        /// Execute command with context represented by function in safe mode.
        /// </summary>
        /// <param name="command">Command function.</param>
        /// <param name="commandName">Command name.</param>
        /// <returns><see cref="AsyncResult"/></returns>
        /// <inheritdoc cref="DtoBase"/>
        public static AsyncResult ExecuteCommandWithContextAsync<T>(Func<ICommandExecutionContext, T> command, [CallerMemberName] string commandName = null) where T : class, new()
        {
            if(command == null)
                throw new ArgumentNullException(nameof(command));

            var response = ServiceCommandExecutor.ExecuteFunction(context =>
            {
                try
                {
                    // Works like the parameterless generic overload, with the executor's context
                    // handed to the function.
                    T value = command.Invoke(context);
                    return CommandResponse.CreateCompleteResponse(DtoOperationResult.Complete(value));
                }
                catch(Exception exc)
                {
                    return CommandResponse.CreateFailResponseWithOperationResult(exc);
                }
            }, commandName);

            CommandHelper.ValidateOperationResultValue(response);

            return new AsyncResult(response.TaskId);
        }
    }
}
