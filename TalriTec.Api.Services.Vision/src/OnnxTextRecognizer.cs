/*
 * Recognizes text in an image region by finding its text lines, running each line through an ONNX
 * recognition model and decoding the output with the charset stored in the model's metadata.
 * ReadAsync gets line rectangles from TextLines.Find, waits on a semaphore that caps concurrent
 * inference, and runs the synchronous Read on the thread pool. For each line, Recognize crops,
 * resizes and normalizes the strip into a tensor, and Decode collapses the argmax sequence into
 * text. The whitelist is then applied and non-empty lines are joined with spaces. The session,
 * input name and labels are built once in the constructor and shared by every call.
 */
using System.Text;
using Microsoft.Extensions.Options;
using Microsoft.ML.OnnxRuntime;
using Microsoft.ML.OnnxRuntime.Tensors;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using SixLabors.ImageSharp.Processing;

namespace TalriTec.Api.Services.Vision;

/// <summary>
/// Reads text with a PaddleOCR recognition model exported to ONNX.
/// </summary>
public sealed class OnnxTextRecognizer : ITextRecognizer, IDisposable
{
    /// <summary>
    /// Every line strip is resized to this height before it goes into the tensor.
    /// </summary>
    private const int ModelHeight = 48;
    private const int MinWidth = 320;

    private readonly InferenceSession session;
    private readonly SemaphoreSlim gate;
    private readonly string inputName;
    /// <summary>
    /// Index i gives the text for model class i: index 0 is the empty CTC blank and the last index
    /// is a space.
    /// </summary>
    private readonly string[] labels;

    public OnnxTextRecognizer(IOptions<OnnxOptions> options)
    {
        var config = options.Value;
        if (!File.Exists(config.ModelPath))
        {
            throw new FileNotFoundException($"The recognition model is not at {config.ModelPath}.", config.ModelPath);
        }

        using var sessionOptions = new SessionOptions();
        // Zero or a negative value keeps the runtime's default thread count.
        if (config.Threads > 0) sessionOptions.IntraOpNumThreads = config.Threads;
        session = new InferenceSession(config.ModelPath, sessionOptions);
        // The image tensor is bound to the first declared input.
        inputName = session.InputMetadata.Keys.First();
        labels = Labels(session);
        // Without a configured concurrency this uses the processor count minus one, clamped to
        // 2..12: 8 cores give 7, 1 core gives 2 and 32 cores give 12.
        gate = new SemaphoreSlim(config.Concurrency > 0 ? config.Concurrency : Math.Clamp(Environment.ProcessorCount - 1, 2, 12));
    }

    public async Task<string> ReadAsync(Image<Rgba32> region, TextRequest request, CancellationToken token)
    {
        var lines = TextLines.Find(region, request);
        // When no lines are found, this returns without taking a permit.
        if (lines.Count == 0) return "";

        // WaitAsync is outside the try, so Release runs only after a permit was actually acquired.
        await gate.WaitAsync(token);
        try
        {
            // The token can stop the task before it starts, but not once Read is running.
            return await Task.Run(() => Read(region, lines, request), token);
        }
        finally
        {
            gate.Release();
        }
    }

    private string Read(Image<Rgba32> region, List<Rectangle> lines, TextRequest request)
    {
        var found = new List<string>(lines.Count);
        foreach (var line in lines)
        {
            // The whitelist is applied after decoding, so a line made only of rejected characters
            // is dropped.
            var text = Filtered(Recognize(region, line), request.Whitelist);
            if (text.Length > 0) found.Add(text);
        }
        return string.Join(' ', found);
    }

    private string Recognize(Image<Rgba32> region, Rectangle line)
    {
        // This width keeps the aspect ratio at height 48: a 200×25 line gives ceil(48·200/25) =
        // 384, and a 100×40 line gives 120.
        var scaled = (int)Math.Ceiling(ModelHeight * (double)line.Width / line.Height);
        // A scaled width of 120 becomes 320, and columns 120..319 stay zero; after normalization,
        // zero corresponds to a mid-grey pixel rather than black.
        var width = Math.Max(MinWidth, scaled);

        // The model was exported for 48 pixels in height; lines narrower than the minimum width
        // are left-aligned in a zero-filled input of that width.
        using var strip = region.Clone(context => context
            .Crop(line)
            .Resize(scaled, ModelHeight, KnownResamplers.Triangle));
        // The shape is batch, channel, height, width.
        var tensor = new DenseTensor<float>([1, 3, ModelHeight, width]);
        for (var row = 0; row < ModelHeight; row++)
        {
            for (var column = 0; column < scaled; column++)
            {
                var pixel = strip[column, row];
                // Channel 0 is filled with blue, so planes are written in B, G, R order.
                tensor[0, 0, row, column] = Normalized(pixel.B);
                tensor[0, 1, row, column] = Normalized(pixel.G);
                tensor[0, 2, row, column] = Normalized(pixel.R);
            }
        }

        using var result = session.Run([NamedOnnxValue.CreateFromTensor(inputName, tensor)]);
        // The first output is read as scores shaped [1, timesteps, classes].
        return Decode(result[0].AsTensor<float>());
    }

    /// <summary>The scaling PaddleOCR applies before recognition: pixels from [0, 255] to [-1, 1].</summary>
    private static float Normalized(byte channel) => (channel / 255f - 0.5f) / 0.5f;

    /// <summary>
    /// CTC decoding. The model's argmax trajectory is collapsed — consecutive repeats folded into
    /// one character, as in PaddleOCR — and blank steps are removed. Character 0 is the model's CTC
    /// blank.
    /// </summary>
    private string Decode(Tensor<float> logits)
    {
        var timesteps = logits.Dimensions[1];
        var classes = logits.Dimensions[2];
        var text = new StringBuilder();
        // Starting at -1 lets the first non-blank step be appended.
        var previous = -1;
        for (var timestep = 0; timestep < timesteps; timestep++)
        {
            var winner = 0;
            for (var candidate = 1; candidate < classes; candidate++)
            {
                // The strict comparison keeps the lower index on ties.
                if (logits[0, timestep, candidate] > logits[0, timestep, winner]) winner = candidate;
            }
            // Only adjacent repeats fold, because a blank resets previous: l, l, blank, l gives
            // "ll". Indices past the labels are skipped but still update previous.
            if (winner != previous && winner != 0 && winner < labels.Length)
            {
                text.Append(labels[winner]);
            }
            previous = winner;
        }
        // Trim drops leading and trailing spaces emitted by the space class.
        return text.ToString().Trim();
    }

    /// <summary>
    /// Characters are tested ordinally one by one; a null or empty whitelist keeps the text
    /// unchanged.
    /// </summary>
    private static string Filtered(string text, string whitelist) =>
        string.IsNullOrEmpty(whitelist) ? text : new string(text.Where(character => whitelist.Contains(character, StringComparison.Ordinal)).ToArray());

    private static string[] Labels(InferenceSession session)
    {
        // The charset travels with the model, so the labels can never drift out of step with the
        // class count they index into.
        if (!session.ModelMetadata.CustomMetadataMap.TryGetValue("character", out var charset))
        {
            throw new InvalidOperationException("The recognition model carries no charset metadata to decode its output with.");
        }
        // The charset holds one entry per line, and CRLF endings are tolerated.
        var characters = charset.Split('\n').Select(line => line.TrimEnd('\r')).ToList();
        // A trailing newline would otherwise leave an empty final entry that shifts nothing but
        // adds a class.
        if (characters.Count > 0 && characters[^1].Length == 0) characters.RemoveAt(characters.Count - 1);
        // A charset of "a\nb\n" gives ["", "a", "b", " "].
        return ["", .. characters, " "];
    }

    public void Dispose()
    {
        session.Dispose();
        gate.Dispose();
    }
}
