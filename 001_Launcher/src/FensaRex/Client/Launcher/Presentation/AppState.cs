/*
 * Keeps one string whose setter stores a changed value and then calls OnPropertyChanged, which
 * raises PropertyChanged so bound views reread it.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace FensaRex.Client.Launcher.Presentation;

/// <summary>
/// Represents a "stateful" object container for simplified public integration with instance methods.
/// </summary>
public sealed class AppState : INotifyPropertyChanged
{
    /// <summary>
    /// Contains the loading message to be displayed to the user.
    /// </summary>
    public string LoadingMessage
    {
        get => _loadingMessage;
        set
        {
            // The string comparison is ordinal, so assigning identical text returns early and
            // raises no event; "Loading" then "loading" would still notify.
            if (value.Equals(this._loadingMessage)) return;
            _loadingMessage = value;
            // CallerMemberName fills in "LoadingMessage" here, the name bindings match on.
            OnPropertyChanged();
        }
    }

    /// <inheritdoc cref="LoadingMessage"/>
    string _loadingMessage = string.Empty;
    /// <inheritdoc />
    public event PropertyChangedEventHandler? PropertyChanged;

    /// <summary>
    /// Raises the <see cref="INotifyPropertyChanged.PropertyChanged"/> event when a property value is set.
    /// </summary>
    /// <param name="propertyName">The property name.</param>
    void OnPropertyChanged([CallerMemberName] string? propertyName = default)
    {
        // With no subscribers the null-conditional call does nothing.
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
