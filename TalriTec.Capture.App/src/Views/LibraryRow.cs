using System.ComponentModel;
using Avalonia.Media.Imaging;
using TalriTec.Capture.Library;

namespace TalriTec.Capture.App.Views;

/// <summary>
/// One captured career as a library card. It raises change notices for its pick mark
/// and its picture separately.
/// </summary>
public sealed class LibraryRow : INotifyPropertyChanged
{
    private Bitmap? icon;
    private bool picked;

    public LibraryRow(
        CapturedCareer career,
        int cardId,
        string name,
        string detail)
    {
        Career = career;
        CardId = cardId;
        Name = name;
        Detail = detail;
        Action = career.IsSettled ? "Edit" : "Check";
    }

    public CapturedCareer Career { get; }

    public int CardId { get; }

    public string Name { get; }

    public string Detail { get; }

    /// <summary>The label of the card's button: Edit for a settled career, Check otherwise.</summary>
    public string Action { get; }

    /// <summary>Whether this career is picked.</summary>
    public bool IsPicked
    {
        get => picked;
        set
        {
            if (picked == value)
            {
                return;
            }

            picked = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsPicked)));
        }
    }

    /// <summary>The card picture, or null when none is set.</summary>
    public Bitmap? Icon
    {
        get => icon;
        set
        {
            icon = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Icon)));
        }
    }

    public event PropertyChangedEventHandler? PropertyChanged;
}
