/*
 * Loads one UTF-8 text resource, splits it into lines and, on request, pulls out a single
 * message's parts as per-purpose line sets and sound paths. ReadLineSets finds the header line for
 * a message id, then repeatedly calls ReadLineSetsSignature, which parses a purpose word and
 * comma-separated line counts into shared fields. For each count it reads that many text lines
 * plus one sound path line. The results stay in instance fields until the next ReadLineSets call
 * replaces them, so GetMessageCopy, GetSounds and GetIllustrations return data for the last
 * message read. One shared instance comes from GetInstance.
 */
using System;
using UnityEngine;
using System.Xml.Serialization;

public class TextDatabase
{
    // Smallest allowable message type code.
    public const int SMALLEST_MESSAGE_TYPE = 0;
    // Default message type code.
    public const int MESSAGE_TYPE_DEFAULT = 0;
    // Biggest allowable message type code.
    public const int BIGGEST_MESSAGE_TYPE = 0;

    // Default message type string.
    public const string MESSAGE_TYPE_DEFAULT_STRING = "id";

    // Smallest text or data element code.
    public const int SMALLEST_ELEMENT = 0;
    // Speech code.
    public const int ELEMENT_SPEECH = 0;
    // Status code.
    public const int ELEMENT_STATUS = 1;
    // On exit code.
    public const int ELEMENT_EXIT = 2;
    // Dialogue code.
    public const int ELEMENT_DIALOGUE = 3;
    // Illustration code.
    public const int ELEMENT_ILLUSTRATION = 4;
    // Biggest text or data element code.
    public const int BIGGEST_ELEMENT = 4;

    public const bool TEXT_TO_UPPER_CASE = true;

    /// <summary>
    /// Resources path without extension, loaded through Resources.Load in the constructor.
    /// </summary>
    public const string FILE_PATH_TEXTS = "Texts/TextSourceUTF8";

    /// <summary>
    /// Lazily created shared instance, so every caller sees the same parsed lines and the same
    /// last-read message.
    /// </summary>
    private static TextDatabase instance;

    private string fullText;
    /// <summary>
    /// The file is split on '\n' only, so lines may keep a trailing '\r'; readers trim before use.
    /// </summary>
    private string[] textLines;
    /// <summary>
    /// Each of these holds, per line set, the lines read for that purpose; ReadLineSets clears them
    /// at its start and then fills them.
    /// </summary>
    private string[][] speechLineSets;
    private string[][] statusLineSets;
    private string[][] exitLineSets;
    private string[][] dialogueLineSets;
    private string[][] illustrationLineSets;

    /// <summary>
    /// Outputs of ReadLineSetsSignature, read right after by ReadLineSets: the purpose word and the
    /// positive line counts of the current signature.
    /// </summary>
    private string currentPurpose;
    private int[] currentLineAmounts;

    /// <summary>
    /// One sound path per line set, aligned by index with the matching line sets; the literal text
    /// null means no clip.
    /// </summary>
    private string[] speechSoundPaths;
    private string[] statusSoundPaths;
    private string[] exitSoundPaths;
    private string[] dialogueSoundPaths;
    private string[] illustrationSoundPaths;
    
    private TextDatabase(string filePath)
    {
        TextAsset textSource = null;

        fullText = null;
        textLines = null;

        speechLineSets = null;
        statusLineSets = null;
        exitLineSets = null;
        dialogueLineSets = null;
        illustrationLineSets = null;

        currentPurpose = null;
        currentLineAmounts = null;

        if (filePath != null)
        {
            try
            {
                // If the resource is missing or is not a text asset, the cast yields null and
                // reading .text throws, which the catch logs. textLines then stays null and every
                // later read finds nothing.
                textSource = Resources.Load(filePath) as TextAsset;

                fullText = textSource.text;
                if (fullText != null)
                {
                    // Trimming first drops leading and trailing blank lines, so the split has no
                    // empty entries at either end.
                    fullText = fullText.Trim();

                    textLines = fullText.Split('\n');
                }
            }
            catch (Exception exception)
            {
                Debug.Log("Debug : TextDatabase : file could not be read.");

                Debug.Log("Debug : TextDatabase : exception message = " + exception.Message + ".");
            }
        }
        
        speechSoundPaths = null;
        statusSoundPaths = null;
        exitSoundPaths = null;
        dialogueSoundPaths = null;
        illustrationSoundPaths = null;
    }

    /// <summary>
    /// The instance is created on the first call; a failed load is not retried, because the
    /// instance exists even with no lines.
    /// </summary>
    public static TextDatabase GetInstance()
    {
        if (instance == null)
        {
            instance = new TextDatabase(FILE_PATH_TEXTS);
        }
        return instance;
    }

    /// <summary>
    /// Finds the first line that starts with the type's command and whose remainder parses as
    /// messageId, then reads the signature blocks that follow it. Example: lines 'id7', 'dialogue
    /// 2,1', 'Hello', 'there', 'Sounds/a', 'Bye', 'null', 'id8' read for id 7 give dialogue sets
    /// [[Hello, there], [Bye]] and sound paths [Sounds/a, null]. Reading stops at 'id8' because it
    /// is not a signature. A purpose seen twice keeps the later block.
    /// </summary>
    public void ReadLineSets(int messageType, int messageId)
    {
        string messageTypeCommand = null;
        string currentLine = null;
        string currentSubLine = null;
        int incomingLine = -1;
        int currentMessageId = -1;

        int currentLineSetIndex = -1;
        string[][] fullLineSet = null;
        int currentLineSetAmount = 0;
        string[] currentLineSet = null;
        string[] currentSoundClipPaths = null;

        // All outputs are cleared first, so a missing id or an unknown type leaves every getter
        // returning null.
        speechLineSets = null;
        statusLineSets = null;
        exitLineSets = null;
        dialogueLineSets = null;
        illustrationLineSets = null;

        speechSoundPaths = null;
        statusSoundPaths = null;
        exitSoundPaths = null;
        dialogueSoundPaths = null;
        illustrationSoundPaths = null;

        // Only the default type maps to a command; any other code leaves the command null and
        // nothing is read.
        switch (messageType)
        {
            case MESSAGE_TYPE_DEFAULT:
                messageTypeCommand = MESSAGE_TYPE_DEFAULT_STRING;
                break;
            default:
                break;
        }

        if (textLines != null && messageTypeCommand != null)
        {
            for (int lineIndex = 0; lineIndex < textLines.Length; lineIndex++)
            {
                currentLine = textLines[lineIndex];

                // The ordinal comparison matches case-sensitively at the very start of the raw,
                // untrimmed line, so indented headers are not found.
                if (currentLine.StartsWith(messageTypeCommand, StringComparison.Ordinal))
                {
                    currentSubLine = currentLine.Substring(messageTypeCommand.Length);

                    // The result of Trim is discarded; int.TryParse still accepts surrounding
                    // whitespace such as a trailing '\r'.
                    currentSubLine.Trim();

                    // A header like "id" followed by a non-numeric value is not a message header
                    // and is skipped.
                    if (!int.TryParse(currentSubLine, out currentMessageId))
                    {
                        continue;
                    }

                    // The first header with a matching id wins; the break below ends the scan even
                    // when no block follows, so later duplicate ids are never read.
                    if (currentMessageId == messageId)
                    {
                        if (textLines.Length > lineIndex + 1)
                        {
                            currentLineSetIndex = lineIndex + 1;

                            // Each pass consumes one signature line, then for every count that
                            // many text lines and one sound line. The next signature is expected
                            // right after, and the loop ends at the first line that is not a valid
                            // signature or lies past the end of the file.
                            while(ReadLineSetsSignature(currentLineSetIndex))
                            {
                                incomingLine = currentLineSetIndex + 1;

                                if (currentLineAmounts != null)
                                {
                                    // Arrays are sized by the number of positive counts, with one
                                    // line array and one sound path per count.
                                    fullLineSet = new string[currentLineAmounts.Length][];
                                    currentSoundClipPaths = new string[currentLineAmounts.Length];

                                    for (int setIndex = 0; setIndex < currentLineAmounts.Length; setIndex++)
                                    {
                                        currentLineSetAmount = currentLineAmounts[setIndex];
                                        currentLineSet = new string[currentLineSetAmount];

                                        for (int lineSetIndex = 0; lineSetIndex < currentLineSetAmount; lineSetIndex++)
                                        {
                                            if (textLines.Length > incomingLine)
                                            {
                                                currentLine = textLines[incomingLine];

                                                if (currentLine != null)
                                                {
                                                    // Text lines are trimmed and blank ones become null
                                                    // entries, so a set keeps its declared length.
                                                    currentLine = currentLine.Trim();

                                                    if (string.IsNullOrEmpty(currentLine))
                                                    {
                                                        currentLine = null;
                                                    }
                                                }

                                                currentLineSet[lineSetIndex] = currentLine;
                                            }
                                            else
                                            {
                                                // Counts that run past the end of the file are
                                                // padded with nulls.
                                                currentLineSet[lineSetIndex] = null;
                                            }

                                            incomingLine++;
                                        }

                                        fullLineSet[setIndex] = currentLineSet;

                                        // The line after each set's text lines is its sound path,
                                        // trimmed but kept even when empty.
                                        currentSoundClipPaths[setIndex] = textLines[incomingLine].Trim();

                                        incomingLine++;
                                    }

                                    // An accepted signature always leaves one of the five purpose
                                    // words here, so exactly one branch stores the block.
                                    if (currentPurpose != null)
                                    {
                                        switch (currentPurpose)
                                        {
                                            case "speech":
                                                speechLineSets = fullLineSet;
                                                speechSoundPaths = currentSoundClipPaths;
                                                break;
                                            case "status":
                                                statusLineSets = fullLineSet;
                                                statusSoundPaths = currentSoundClipPaths;
                                                break;
                                            case "exit":
                                                exitLineSets = fullLineSet;
                                                exitSoundPaths = currentSoundClipPaths;
                                                break;
                                            case "dialogue":
                                                dialogueLineSets = fullLineSet;
                                                dialogueSoundPaths = currentSoundClipPaths;
                                                break;
                                            case "illustration":
                                                illustrationLineSets = fullLineSet;
                                                illustrationSoundPaths = currentSoundClipPaths;
                                                break;
                                        }
                                    }
                                }

                                // Resumes at the line after the last sound path, which the next
                                // signature check examines.
                                currentLineSetIndex = incomingLine;
                            }
                        }



                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Parses a line such as 'dialogue 2, 3' into currentPurpose and currentLineAmounts and returns
    /// true, or returns false with both left null. Tokens after the purpose word are joined, so
    /// spaces around commas do not matter, and then split on commas. Counts that fail to parse or
    /// are not positive are dropped, so 'speech 2,x,0,3' yields [2, 3]. A purpose with no positive
    /// count is rejected.
    /// </summary>
    private bool ReadLineSetsSignature(int signatureLineIndex)
    {
        string currentLine = null;
        string[] subLines = null;

        string currentSubLine = null;
        string currentCommand = null;

        bool expectedPurpose = false;

        string lineAmountsSequence = null;
        int lineAmounts = 0;

        int passableLength = 0;

        currentPurpose = null;
        currentLineAmounts = null;

        if (textLines != null)
        {
            if (signatureLineIndex > -1 && signatureLineIndex < textLines.Length)
            {
                currentLine = textLines[signatureLineIndex];
                if (currentLine != null)
                {
                    currentLine = currentLine.Trim();

                    subLines = currentLine.Split(' ');

                    if (subLines != null)
                    {
                        if (subLines.Length > 0)
                        {
                            // After trimming, the first space-separated token must be exactly one
                            // of the five purpose words, compared case-sensitively.
                            currentCommand = subLines[0];

                            switch (currentCommand)
                            {
                                case "speech":
                                    expectedPurpose = true;
                                    break;
                                case "status":
                                    expectedPurpose = true;
                                    break;
                                case "exit":
                                    expectedPurpose = true;
                                    break;
                                case "dialogue":
                                    expectedPurpose = true;
                                    break;
                                case "illustration":
                                    expectedPurpose = true;
                                    break;
                            }
                        }

                        if (expectedPurpose)
                        {
                            lineAmountsSequence = string.Empty;
                            for (int subLineIndex = 1; subLineIndex < subLines.Length; subLineIndex++)
                            {
                                currentSubLine = subLines[subLineIndex];
                                if (!UsefulFunctions.IsNullOrWhiteSpace(currentSubLine))
                                {
                                    lineAmountsSequence += currentSubLine;
                                }
                            }

                            if (lineAmountsSequence != string.Empty)
                            {
                                subLines = lineAmountsSequence.Split(',');
                                if (subLines != null)
                                {
                                    for (int subLineIndex = 0; subLineIndex < subLines.Length; subLineIndex++)
                                    {
                                        currentSubLine = subLines[subLineIndex];
                                        if (currentSubLine != null)
                                        {
                                            try
                                            {
                                                // The first pass only counts valid entries to size
                                                // the array; parse failures are logged here.
                                                lineAmounts = int.Parse(currentSubLine);
                                            }
                                            catch (Exception exception)
                                            {
                                                lineAmounts = 0;

                                                Debug.Log("Debug : TextDatabase : exception " + exception.ToString() + ".");
                                            }

                                            if (lineAmounts > 0)
                                            {
                                                passableLength++;
                                            }
                                        }
                                    }
                                }
                            }

                            if (passableLength > 0)
                            {
                                currentPurpose = currentCommand;
                                currentLineAmounts = new int[passableLength];

                                passableLength = 0;
                                // The second pass parses the same comma tokens again and copies
                                // the positive values in order.
                                for (int subLineIndex = 0; subLineIndex < subLines.Length; subLineIndex++)
                                {
                                    currentSubLine = subLines[subLineIndex];
                                    if (currentSubLine != null)
                                    {
                                        try
                                        {
                                            lineAmounts = int.Parse(currentSubLine);
                                        }
                                        catch (Exception)
                                        {
                                            lineAmounts = 0;
                                        }

                                        if (lineAmounts > 0)
                                        {
                                            currentLineAmounts[passableLength] = lineAmounts;
                                            passableLength++;
                                        }
                                    }
                                }

                                return true;
                            }
                        }
                    }
                }
            }
        }
        
        return false;
    }

    /// <summary>
    /// Returns a new jagged array for the element code with every non-null line in upper case, so
    /// callers can edit it without touching the stored sets. Null sets and null lines stay null,
    /// and an unknown code or an unread purpose returns null.
    /// </summary>
    public string[][] GetMessageCopy(int elementCode)
    {
        string[][] originalLineSets = null;
        string[][] copyLineSets = null;

        string[] originalLineSubset = null;
        string[] copyLineSubset = null;

        string currentLine = string.Empty;

        switch (elementCode)
        {
            case ELEMENT_SPEECH:
                originalLineSets = speechLineSets;
                break;
            case ELEMENT_STATUS:
                originalLineSets = statusLineSets;
                break;
            case ELEMENT_EXIT:
                originalLineSets = exitLineSets;
                break;
            case ELEMENT_DIALOGUE:
                originalLineSets = dialogueLineSets;
                break;
            case ELEMENT_ILLUSTRATION:
                originalLineSets = illustrationLineSets;
                break;
            default:
                break;
        }

        if (originalLineSets != null)
        {
            copyLineSets = new string[originalLineSets.Length][];

            for (int lineSetCount = 0; lineSetCount < originalLineSets.Length; lineSetCount++)
            {
                originalLineSubset = originalLineSets[lineSetCount];
                copyLineSubset = null;

                if (originalLineSubset != null)
                {
                    copyLineSubset = new string[originalLineSubset.Length];

                    for (int lineCount = 0; lineCount < originalLineSubset.Length; lineCount++)
                    {
                        currentLine = originalLineSubset[lineCount];

                        if (currentLine != null)
                        {
                            currentLine = currentLine.ToUpper();
                        }

                        copyLineSubset[lineCount] = currentLine;
                    }
                }

                copyLineSets[lineSetCount] = copyLineSubset;
            }
        }

        return copyLineSets;
    }

    /// <summary>
    /// Builds one texture per illustration line set, loading the set's first line as a Resources
    /// path. A set whose first line is missing, null or the literal text null gives a null entry,
    /// and the method returns null when no illustration block was read.
    /// </summary>
    public Texture2D[] GetIllustrations()
    {
        int amount = 0;
        string[] illustrationLines = null;
        string currentLine = string.Empty;
        Texture2D currentIllustration = null;
        Texture2D[] illustrations = null;

        if (illustrationLineSets != null)
        {
            amount = illustrationLineSets.Length;
            if (amount > 0)
            {
                illustrations = new Texture2D[amount];

                for (int index = 0; index < amount; index++)
                {
                    illustrationLines = illustrationLineSets[index];

                    if (illustrationLines != null && illustrationLines.Length > 0)
                    {
                        currentLine = illustrationLines[0];
                        if (currentLine != null && currentLine != "null")
                        {
                            currentIllustration = Resources.Load<Texture2D>(currentLine);
                        }
                    }

                    illustrations[index] = currentIllustration;

                    // Reset so that a skipped load does not reuse the previous texture.
                    currentIllustration = null;
                }
            }
        }

        return illustrations;
    }
    
    /// <summary>
    /// Loads the clips for the element's sound paths in set order, so clip i belongs to line set i.
    /// The literal null gives a null clip, and an unknown code or an absent path list returns null.
    /// </summary>
    public AudioClip[] GetSounds(int elementCode)
    {
        string[] currentArray = null;
        string currentPath = null;
        AudioClip[] clips = null;
        AudioClip currentClip = null;
        int amount = 0;

        switch (elementCode)
        {
            case ELEMENT_SPEECH:
                currentArray = speechSoundPaths;
                break;
            case ELEMENT_STATUS:
                currentArray = statusSoundPaths;
                break;
            case ELEMENT_EXIT:
                currentArray = exitSoundPaths;
                break;
            case ELEMENT_DIALOGUE:
                currentArray = dialogueSoundPaths;
                break;
            case ELEMENT_ILLUSTRATION:
                currentArray = illustrationSoundPaths;
                break;
            default:
                break;
        }

        if (currentArray != null)
        {
            amount = currentArray.Length;
            if (amount > 0)
            {
                clips = new AudioClip[amount];
                
                for (int index = 0; index < amount; index++)
                {
                    currentPath = currentArray[index];

                    if (currentPath != null && currentPath != "null")
                    {
                        currentClip = Resources.Load<AudioClip>(currentPath);
                    }

                    clips[index] = currentClip;

                    currentClip = null;
                }
            }
        }

        return clips;
    }
}
