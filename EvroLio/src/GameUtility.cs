/*
 * Draws dice, playing cards, numbered boxes and large digits on a text screen, and supplies the
 * random values the dice and card draws use. Each routine moves the cursor and writes through
 * Door's colour, position and write calls. Most drawing routines work in the same order: set the
 * foreground and background, go to each row and write a fixed-width string, then optionally add a
 * shadow one column to the right and one row below. The random overloads of DrawDie and DrawCard
 * share one lazily created System.Random through Random, and AnimateDie and RollDice build on
 * DrawDie to show several faces in turn before returning the last one. No routine puts back the
 * colours it changed, so later output takes whatever colours the last call left.
 */
namespace EvroLio;

/// <summary>
/// Everything here is static. The only state shared between calls is the random field, so the
/// drawing routines can be called in any order without setup.
/// </summary>
public static class GameUtility
{
    /// <summary>
    /// These named character codes are written straight through Door.Write. Which glyph appears for
    /// each code depends on the character set the output side uses. The names say which shape each
    /// code is used for in this class; nothing here checks that the glyph matches.
    /// </summary>
    public const char RIGHTPLAYBUTTON = '\x10';
    public const char LEFTPLAYBUTTON = '\x11';
    public const char UPPLAYBUTTON = '\x1E';
    public const char DOWNPLAYBUTTON = '\x1F';
    public const char LEFTDOUBLEANGLE = '\xAE';
    public const char RIGHTDOUBLEANGLE = '\xAF';
    public const char GREEKUPPEROMEGA = '\xEA';
    public const char MATHIDENTICALTOSIGN = '\xF0';
    public const char MATHDIVISIONSIGN = '\xF6';
    /// <summary>
    /// DARKSHADEDBLOCK fills the lower interior of the boxes drawn by DrawBox, DrawBox12, DrawGrid
    /// and ShutBox, always written in colour 8.
    /// </summary>
    public const char LIGHTSHADEDBLOCK = '\xB0'; // light shaded block
    public const char MEDIUMSHADEDBLOCK = '\xB1';// medium shaded block
    public const char DARKSHADEDBLOCK = '\xB2';  // dark shaded block
    /// <summary>
    /// SPACE pads every face row to a fixed width so that each write covers the whole area and
    /// overwrites whatever an earlier draw left in those cells.
    /// </summary>
    public const char SPACE = ' ';
    /// <summary>
    /// FULLBLOCK forms the vertical part of every shadow and the solid strokes of the large digits
    /// in DrawNumber.
    /// </summary>
    public const char FULLBLOCK = '\xDB';
    /// <summary>
    /// The shadows start with this block in their top cell, so the shadow column appears to begin
    /// half a row below the top of the die, card or box.
    /// </summary>
    public const char LOWERHALFBLOCK = '\xDC'; // lower half block
    public const char LEFTHALFBLOCK = '\xDD'; // left half block
    public const char RIGHTHALFBLOCK = '\xDE';
    /// <summary>
    /// UPPERHALFBLOCK closes the bottom of each shadow and the lower edge of the DrawNumber digits,
    /// so both end half a row down.
    /// </summary>
    public const char UPPERHALFBLOCK = '\xDF';
    /// <summary>
    /// DOT is the pip character for the dice faces drawn by both DrawDie overloads.
    /// </summary>
    public const char DOT = '\xFE';
    /// <summary>
    /// The box frames in DrawBox, DrawBox12, DrawGrid and ShutBox use the single-line corners and
    /// edges. The digit strokes inside those boxes use the double-vertical, single-horizontal
    /// junctions together with BOXSINGLEHORIZONTAL.
    /// </summary>
    public const char BOXSINGLEVERTICAL = '\xB3'; // single vertical line                        
    public const char BOXSINGLEVERTICALSINGLELEFT = '\xB4'; // single vertical line with single left
    public const char BOXSINGLEVERTICALDOUBLELEFT = '\xB5'; // single vertical line with double left
    public const char BOXDOUBLEVERTICALSINGLELEFT = '\xB6'; // double vertical line with single left
    public const char BOXDOUBLEDOWNSINGLELEFT = '\xB7'; // double down with single left
    public const char BOXSINGLEDOWNDOUBLELEFT = '\xB8'; // single down with double left
    public const char BOXDOUBLEVERTICALDOUBLELEFT = '\xB9'; // double vertical line with double left
    public const char BOXDOUBLEVERTICAL = '\xBA'; // double vertical line                          
    public const char BOXDOUBLEDOWNDOUBLELEFT = '\xBB'; // double down with double left
    public const char BOXDOUBLEUPDOUBLELEFT = '\xBC'; // double up with double left
    public const char BOXDOUBLEUPSINGLELEFT = '\xBD'; // double up with single left
    public const char BOXSINGLEUPDOUBLELEFT = '\xBE'; // single up with double left
    public const char BOXSINGLEDOWNSINGLELEFT = '\xBF'; // single down with single left 
    public const char BOXSINGLEUPSINGLERIGHT = '\xC0'; // single up and single right
    public const char BOXSINGLEHORIZONTALSINGLEUP = '\xC1'; // single horizontal with single up
    public const char BOXSINGLEHORIZONTALSINGLEDOWN = '\xC2'; // single horizontal with single down
    public const char BOXSINGLEVERTICALSINGLERIGHT = '\xC3'; // single vertical with single right
    public const char BOXSINGLEHORIZONTAL = '\xC4'; // single horizontal                          
    public const char BOXSINGLEVERTICALSINGLEHORIZONTAL = '\xC5'; // single vertical with single horizontal
    public const char BOXSINGLEVERTICALDOUBLERIGHT = '\xC6'; // single vertical with double right
    public const char BOXDOUBLEVERTICALSINGLERIGHT = '\xC7'; // double vertical with single right
    public const char BOXDOUBLEUPDOUBLERIGHT = '\xC8'; // double up with double right
    public const char BOXDOUBLEDOWNDOUBLERIGHT = '\xC9'; // double down with double right
    public const char BOXDOUBLEHORIZONTALDOUBLEUP = '\xCA'; // double horizontal with double up
    public const char BOXDOUBLEHORIZONTALDOUBLEDOWN = '\xCB'; // double horizontal with double down
    public const char BOXDOUBLEVERTICALDOUBLERIGHT = '\xCC'; // double vertical with double right
    public const char BOXDOUBLEHORIZONTAL = '\xCD'; // double horizontal                          
    public const char BOXDOUBLEHORIZONTALDOUBLEVERTICAL = '\xCE'; // double horizontal with double vertical
    public const char BOXDOUBLEHORIZONTALSINGLEUP = '\xCF'; // double horizontal with single up
    public const char BOXSINGLEHORIZONTALDOUBLEUP = '\xD0'; // single horizontal with double up 
    public const char BOXDOUBLEVERTICALSINGLEDOWN = '\xD1'; // double vertical with single down
    public const char BOXSINGLEHORIZONTALDOUBLEDOWN = '\xD2'; // single horizontal with double down
    public const char BOXDOUBLEUPSINGLERIGHT = '\xD3'; // double up with single right
    public const char BOXSINGLEUPDOUBLERIGHT = '\xD4'; // single up with double right
    public const char BOXSINGLEDOWNDOUBLERIGHT = '\xD5'; // single down with double right
    public const char BOXDOUBLEDOWNSINGLERIGHT = '\xD6'; // double down with single right
    public const char BOXSINGLEHORIZONTALDOUBLEVERTICAL = '\xD7'; // single horizontal with double vertical
    public const char BOXDOUBLEHORIZONTALSINGLEVERTICAL = '\xD8'; // double horizontal with single vertical
    public const char BOXSINGLELEFTSINGLEUP = '\xD9'; // single left with single up
    public const char BOXSINGLEDOWNSINGLERIGHT = '\xDA'; // single down with single right
    // card deck symbols are available in some quasi-ASCII sets
    public const char HEART = '\x03'; // heart
    /// <summary>
    /// HEART through SPADE are picked by suitNumber 1 to 4 in both DrawCard overloads. Those
    /// switches pair the first two with Door.RED and the last two with Door.BLACK.
    /// </summary>
    public const char DIAMOND = '\x04'; // diamond
    public const char CLUB = '\x05';  // club
    public const char SPADE = '\x06'; // spade

    /// <summary>
    /// Starts as null and is created on the first call to Random through Init. After that the same
    /// generator serves every dice and card draw for the life of the process.
    /// </summary>
    private static System.Random? random;
    /// <summary>
    /// Creates the shared generator only when none exists yet, so repeated calls keep one sequence
    /// rather than reseeding on each draw.
    /// </summary>
    private static void Init()
    {
        if (random == null)
        {
            random = new System.Random();
        }
    }
    /// <summary>
    /// Returns a value from min to max with both ends included. For example, Random(1, 6) passes 1
    /// and 7 to Next and can return 1 to 6. Random(5, 5) always returns 5. If max is int.MaxValue,
    /// max + 1 wraps to int.MinValue, and Next then throws because its lower bound exceeds its
    /// upper bound. A min greater than max + 1 throws the same way.
    /// </summary>
    public static int Random(int min, int max)
    {
        Init();
        // The null-forgiving operator rests on the Init call just above, which leaves random
        // non-null before this line runs.
        return random!.Next(min, max + 1);
    }
    /// <summary>
    /// Result holder for RollDice. Die1 and Die2 carry face values 1 to 6, with Die2 left at 0 when
    /// only one die is rolled. RollDice assigns only Die1 and Die2, so RollOne, Die1Used and
    /// Die2Used come back false from it whatever arguments were passed.
    /// </summary>
    public struct TDiceRoll
    {
        public int Die1;
        public int Die2;
        public bool RollOne;
        public bool Die1Used;
        public bool Die2Used;
    }
    /// <summary>
    /// Writes one character at a screen cell. The short code is cast to char, so a negative value
    /// wraps to a large char code instead of failing. A null colour or background leaves the
    /// current setting in place, so the character takes the colours from the last call that set
    /// them.
    /// </summary>
    public static void DrawAsciiXY(short ASCII, short column, short row, int? color = null, int? background = null)
    {
        // Colours are set before positioning and writing, so they apply to this character. Passing
        // only one of the two changes only that one.
        if (color != null)
        {
            Door.TextColor(color.Value);
        }
        if (background != null)
        {
            Door.TextBackground(background.Value);
        }
        // Moving the cursor first is required because Door.Write prints at the current cursor
        // position.
        Door.GotoXY(column, row);
        Door.Write(((char)ASCII).ToString());
    }
    /// <summary>
    /// Draws a given die face, 1 to 6, as a 7-wide by 3-high block in color on background at
    /// column, row. It then draws or erases a shadow in the column to the right and the row below.
    /// Any dienum outside 1 to 6 matches no case: the face area is left untouched, but the shadow
    /// step still runs. The call ends with the shadow colours active, not the caller's.
    /// </summary>
    public static void DrawDie(
        int dienum,
        short column,
        short row,
        int color,
        int background,
        bool shadow
    )
    {
        // r counts down the rows with a pre-increment, so the three face rows land on row, row + 1
        // and row + 2, while the first GotoXY uses row itself.
        int r = row;
        Door.TextColor(color);
        Door.TextBackground(background);
        // Pips sit only in cells 1, 3 and 5 of the seven, giving a 3×3 grid with blank margins.
        // For example, face 5 puts pips at cells 1 and 5 on the outer rows and at cell 3 on the
        // middle row.
        switch (dienum)
        {
            case 1:
                Door.GotoXY(column, row);
                Door.Write($"{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}");
                Door.GotoXY(column, ++r);
                Door.Write($"{SPACE}{SPACE}{SPACE}{DOT}{SPACE}{SPACE}{SPACE}");
                Door.GotoXY(column, ++r);
                Door.Write($"{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}");
                break;
            // Faces 2 and 3 run their pips diagonally from top-left (cell 1, top row) to
            // bottom-right (cell 5, bottom row). Face 3 adds the centre pip.
            case 2:
                Door.GotoXY(column, row);
                Door.Write($"{SPACE}{DOT}{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}");
                Door.GotoXY(column, ++r);
                Door.Write($"{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}");
                Door.GotoXY(column, ++r);
                Door.Write($"{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}{DOT}{SPACE}");
                break;
            case 3:
                Door.GotoXY(column, row);
                Door.Write($"{SPACE}{DOT}{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}");
                Door.GotoXY(column, ++r);
                Door.Write($"{SPACE}{SPACE}{SPACE}{DOT}{SPACE}{SPACE}{SPACE}");
                Door.GotoXY(column, ++r);
                Door.Write($"{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}{DOT}{SPACE}");
                break;
            case 4:
                Door.GotoXY(column, row);
                Door.Write($"{SPACE}{DOT}{SPACE}{SPACE}{SPACE}{DOT}{SPACE}");
                Door.GotoXY(column, ++r);
                Door.Write($"{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}");
                Door.GotoXY(column, ++r);
                Door.Write($"{SPACE}{DOT}{SPACE}{SPACE}{SPACE}{DOT}{SPACE}");
                break;
            case 5:
                Door.GotoXY(column, row);
                Door.Write($"{SPACE}{DOT}{SPACE}{SPACE}{SPACE}{DOT}{SPACE}");
                Door.GotoXY(column, ++r);
                Door.Write($"{SPACE}{SPACE}{SPACE}{DOT}{SPACE}{SPACE}{SPACE}");
                Door.GotoXY(column, ++r);
                Door.Write($"{SPACE}{DOT}{SPACE}{SPACE}{SPACE}{DOT}{SPACE}");
                break;
            // Face 6 is the only face with no blank row; it fills cells 1 and 5 on all three rows.
            case 6:
                Door.GotoXY(column, row);
                Door.Write($"{SPACE}{DOT}{SPACE}{SPACE}{SPACE}{DOT}{SPACE}");
                Door.GotoXY(column, ++r);
                Door.Write($"{SPACE}{DOT}{SPACE}{SPACE}{SPACE}{DOT}{SPACE}");
                Door.GotoXY(column, ++r);
                Door.Write($"{SPACE}{DOT}{SPACE}{SPACE}{SPACE}{DOT}{SPACE}");
                break;
        }
        // The shadow shape is the same in both branches; only the colours differ. With shadow true
        // it is drawn in colour 8 on black.
        if (shadow)
        {
            // draw shadow
            Door.TextColor(8);
            Door.TextBackground(Door.BLACK);
            r = row;
            // The face covers columns column to column + 6, so the shadow column is column + 7. It
            // runs from row to row + 2, beside the three face rows.
            Door.GotoXY(column + 7, r);
            Door.Write($"{LOWERHALFBLOCK}");
            Door.GotoXY(column + 7, ++r);
            Door.Write($"{FULLBLOCK}");
            Door.GotoXY(column + 7, ++r);
            Door.Write($"{FULLBLOCK}");
            // The bottom strip sits on row + 3. The leading SPACE covers the cell under the die's
            // first column, and the seven upper-half blocks reach from column + 1 to column + 7,
            // meeting the shadow column at the corner.
            Door.GotoXY(column, ++r);
            Door.Write($"{SPACE}{UPPERHALFBLOCK}{UPPERHALFBLOCK}{UPPERHALFBLOCK}{UPPERHALFBLOCK}{UPPERHALFBLOCK}{UPPERHALFBLOCK}{UPPERHALFBLOCK}");
        }
        else
        {
            // With shadow false, the same cells are written black on black. This blanks any shadow
            // left there by an earlier call with shadow true, for example after RollDice draws a
            // blank die over a shadowed one.
            Door.TextColor(Door.BLACK);
            Door.TextBackground(Door.BLACK);
            r = row;
            Door.GotoXY(column + 7, r);
            Door.Write($"{LOWERHALFBLOCK}");
            Door.GotoXY(column + 7, ++r);
            Door.Write($"{FULLBLOCK}");
            Door.GotoXY(column + 7, ++r);
            Door.Write($"{FULLBLOCK}");
            Door.GotoXY(column, ++r);
            Door.Write($"{SPACE}{UPPERHALFBLOCK}{UPPERHALFBLOCK}{UPPERHALFBLOCK}{UPPERHALFBLOCK}{UPPERHALFBLOCK}{UPPERHALFBLOCK}{UPPERHALFBLOCK}");
        }
    }
    /// <summary>
    /// Rolls a die with Random(1, 6), draws that face exactly as the dienum overload would, and
    /// returns the value so the picture and the result always agree. AnimateDie calls this for
    /// every frame.
    /// </summary>
    public static int DrawDie(short column, short row, int color, int background, bool shadow)
    {
        // The roll happens before any drawing, so the returned value is the face that ends up on
        // screen.
        int die = Random(1, 6);
        int r = row;
        Door.TextColor(color);
        Door.TextBackground(background);
        // These face layouts repeat those in the dienum overload. An edit to one overload's pips
        // or shadow has to be copied to the other to keep a rolled die and a given die looking the
        // same.
        switch (die)
        {
            case 1:
                Door.GotoXY(column, row);
                Door.Write($"{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}");
                Door.GotoXY(column, ++r);
                Door.Write($"{SPACE}{SPACE}{SPACE}{DOT}{SPACE}{SPACE}{SPACE}");
                Door.GotoXY(column, ++r);
                Door.Write($"{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}");
                break;
            case 2:
                Door.GotoXY(column, row);
                Door.Write($"{SPACE}{DOT}{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}");
                Door.GotoXY(column, ++r);
                Door.Write($"{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}");
                Door.GotoXY(column, ++r);
                Door.Write($"{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}{DOT}{SPACE}");
                break;
            case 3:
                Door.GotoXY(column, row);
                Door.Write($"{SPACE}{DOT}{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}");
                Door.GotoXY(column, ++r);
                Door.Write($"{SPACE}{SPACE}{SPACE}{DOT}{SPACE}{SPACE}{SPACE}");
                Door.GotoXY(column, ++r);
                Door.Write($"{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}{DOT}{SPACE}");
                break;
            case 4:
                Door.GotoXY(column, row);
                Door.Write($"{SPACE}{DOT}{SPACE}{SPACE}{SPACE}{DOT}{SPACE}");
                Door.GotoXY(column, ++r);
                Door.Write($"{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}");
                Door.GotoXY(column, ++r);
                Door.Write($"{SPACE}{DOT}{SPACE}{SPACE}{SPACE}{DOT}{SPACE}");
                break;
            case 5:
                Door.GotoXY(column, row);
                Door.Write($"{SPACE}{DOT}{SPACE}{SPACE}{SPACE}{DOT}{SPACE}");
                Door.GotoXY(column, ++r);
                Door.Write($"{SPACE}{SPACE}{SPACE}{DOT}{SPACE}{SPACE}{SPACE}");
                Door.GotoXY(column, ++r);
                Door.Write($"{SPACE}{DOT}{SPACE}{SPACE}{SPACE}{DOT}{SPACE}");
                break;
            case 6:
                Door.GotoXY(column, row);
                Door.Write($"{SPACE}{DOT}{SPACE}{SPACE}{SPACE}{DOT}{SPACE}");
                Door.GotoXY(column, ++r);
                Door.Write($"{SPACE}{DOT}{SPACE}{SPACE}{SPACE}{DOT}{SPACE}");
                Door.GotoXY(column, ++r);
                Door.Write($"{SPACE}{DOT}{SPACE}{SPACE}{SPACE}{DOT}{SPACE}");
                break;
        }
        // The shadow and erase branches below repeat the dienum overload, including the
        // black-on-black erase when shadow is false.
        if (shadow)
        {
            // draw shadow
            Door.TextColor(8);
            Door.TextBackground(Door.BLACK);
            r = row;
            Door.GotoXY(column + 7, r);
            Door.Write($"{LOWERHALFBLOCK}");
            Door.GotoXY(column + 7, ++r);
            Door.Write($"{FULLBLOCK}");
            Door.GotoXY(column + 7, ++r);
            Door.Write($"{FULLBLOCK}");
            Door.GotoXY(column, ++r);
            Door.Write($"{SPACE}{UPPERHALFBLOCK}{UPPERHALFBLOCK}{UPPERHALFBLOCK}{UPPERHALFBLOCK}{UPPERHALFBLOCK}{UPPERHALFBLOCK}{UPPERHALFBLOCK}");
        }
        else
        {
            Door.TextColor(Door.BLACK);
            Door.TextBackground(Door.BLACK);
            r = row;
            Door.GotoXY(column + 7, r);
            Door.Write($"{LOWERHALFBLOCK}");
            Door.GotoXY(column + 7, ++r);
            Door.Write($"{FULLBLOCK}");
            Door.GotoXY(column + 7, ++r);
            Door.Write($"{FULLBLOCK}");
            Door.GotoXY(column, ++r);
            Door.Write($"{SPACE}{UPPERHALFBLOCK}{UPPERHALFBLOCK}{UPPERHALFBLOCK}{UPPERHALFBLOCK}{UPPERHALFBLOCK}{UPPERHALFBLOCK}{UPPERHALFBLOCK}");
        }
        // The value is one of 1 to 6, since Random includes both of its bounds.
        return die;
    }
    /// <summary>
    /// Shows a rolling die by redrawing a random face times times at the same spot and returns the
    /// last face drawn. With the defaults that is 6 frames and 6 × 300 = 1800 ms of sleeping. The
    /// calling thread blocks for the whole animation.
    /// </summary>
    public static int AnimateDie(short column, short row, int color, int background, bool shadow, short times = 6, int delay = 300)
    {
        // Starts at 1 so that a times of zero or less returns 1 without drawing anything. In that
        // case the screen does not show the value returned.
        int die = 1;
        for (short ctr = 0; ctr < times; ctr++)
        {
            // The pause comes before each frame, so even the first face appears only after one
            // delay. A delay of -1 makes Thread.Sleep wait forever, and any other negative delay
            // throws.
            Thread.Sleep(delay);
            die = DrawDie(column, row, color, background, shadow);
        }
        // Only the final frame's value counts; the faces from earlier frames are just visual.
        return die;
    }
    /// <summary>
    /// Draws a given card as a 7-wide by 5-high face at column, row. The rank and suit symbol are
    /// in the suit's colour on the given background, with an optional shadow. The joker parameter
    /// is not read here: rank 15 draws the joker face whatever it says. A rank outside 1 to 15
    /// draws no face, but the shadow is still drawn when asked for.
    /// </summary>
    public static void DrawCard(int card, int suitNumber, short column, short row, int background, bool shadow, bool joker)
    {
        // These defaults stay in effect when suitNumber is outside 1 to 4: the symbol stays HEART
        // and the colour stays 0.
        char suit = HEART;
        int r = row;
        short color = 0;
        // Suits 1 and 2 are red and suits 3 and 4 are black. The colour chosen here is used for
        // every face row that follows.
        switch (suitNumber)
        {
            case 1:
                suit = HEART;
                color = Door.RED;
                break;
            case 2:
                suit = DIAMOND;
                color = Door.RED;
                break;
            case 3:
                suit = CLUB;
                color = Door.BLACK;
                break;
            case 4:
                suit = SPADE;
                color = Door.BLACK;
                break;
        }
        // Colours are set once for the whole face. Every row is then written without changing them
        // until the shadow step.
        Door.TextColor(color);
        Door.TextBackground(background);

        // Every face has the same layout: rank in cell 1 of the top row, suit symbol in cell 3 of
        // the middle row, and rank again in cell 5 of the bottom row. Rows 2 and 4 are blank
        // padding.
        switch (card)
        {
            // Rank 1 shows A, the same face as rank 14. Callers that treat aces as low or high
            // therefore get an identical picture either way.
            case 1: // ace
                Door.GotoXY(column, row);
                Door.Write($"{SPACE}A{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}");
                Door.GotoXY(column, ++r);
                Door.Write($"{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}");
                Door.GotoXY(column, ++r);
                Door.Write($"{SPACE}{SPACE}{SPACE}{suit}{SPACE}{SPACE}{SPACE}");
                Door.GotoXY(column, ++r);
                Door.Write($"{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}");
                Door.GotoXY(column, ++r);
                Door.Write($"{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}A{SPACE}");
                break;
            // Ranks 2 to 10 share one layout and interpolate the number itself. For 10, the two
            // digits make the top and bottom rows eight cells wide, so they reach column + 7. That
            // is the cell the shadow column also uses, and the shadow is drawn afterwards.
            case 2:
            case 3:
            case 4:
            case 5:
            case 6:
            case 7:
            case 8:
            case 9:
            case 10:
                Door.GotoXY(column, row);
                Door.Write($"{SPACE}{card}{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}");
                Door.GotoXY(column, ++r);
                Door.Write($"{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}");
                Door.GotoXY(column, ++r);
                Door.Write($"{SPACE}{SPACE}{SPACE}{suit}{SPACE}{SPACE}{SPACE}");
                Door.GotoXY(column, ++r);
                Door.Write($"{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}");
                Door.GotoXY(column, ++r);
                Door.Write($"{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}{card}{SPACE}");
                break;
            case 11: // jack
                Door.GotoXY(column, row);
                Door.Write($"{SPACE}J{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}");
                Door.GotoXY(column, ++r);
                Door.Write($"{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}");
                Door.GotoXY(column, ++r);
                Door.Write($"{SPACE}{SPACE}{SPACE}{suit}{SPACE}{SPACE}{SPACE}");
                Door.GotoXY(column, ++r);
                Door.Write($"{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}");
                Door.GotoXY(column, ++r);
                Door.Write($"{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}J{SPACE}");
                break;
            case 12: // queen
                Door.GotoXY(column, row);
                Door.Write($"{SPACE}Q{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}");
                Door.GotoXY(column, ++r);
                Door.Write($"{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}");
                Door.GotoXY(column, ++r);
                Door.Write($"{SPACE}{SPACE}{SPACE}{suit}{SPACE}{SPACE}{SPACE}");
                Door.GotoXY(column, ++r);
                Door.Write($"{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}");
                Door.GotoXY(column, ++r);
                Door.Write($"{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}Q{SPACE}");
                break;
            case 13: // king
                Door.GotoXY(column, row);
                Door.Write($"{SPACE}K{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}");
                Door.GotoXY(column, ++r);
                Door.Write($"{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}");
                Door.GotoXY(column, ++r);
                Door.Write($"{SPACE}{SPACE}{SPACE}{suit}{SPACE}{SPACE}{SPACE}");
                Door.GotoXY(column, ++r);
                Door.Write($"{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}");
                Door.GotoXY(column, ++r);
                Door.Write($"{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}K{SPACE}");
                break;
            // Rank 14 is the high ace. It draws the same A face as rank 1, so the picture does not
            // tell the two apart.
            case 14: // high ace
                Door.GotoXY(column, row);
                Door.Write($"{SPACE}A{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}");
                Door.GotoXY(column, ++r);
                Door.Write($"{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}");
                Door.GotoXY(column, ++r);
                Door.Write($"{SPACE}{SPACE}{SPACE}{suit}{SPACE}{SPACE}{SPACE}");
                Door.GotoXY(column, ++r);
                Door.Write($"{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}");
                Door.GotoXY(column, ++r);
                Door.Write($"{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}A{SPACE}");
                break;
            // The joker rows spell JOKER between single spaces, which keeps them at the seven-cell
            // width. The suit colour chosen above still applies to the joker face.
            case 15: // joker
                Door.GotoXY(column, row);
                Door.Write($"{SPACE}JOKER{SPACE}");
                Door.GotoXY(column, ++r);
                Door.Write($"{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}");
                Door.GotoXY(column, ++r);
                Door.Write($"{SPACE}{SPACE}{SPACE}\u0002{SPACE}{SPACE}{SPACE}");
                Door.GotoXY(column, ++r);
                Door.Write($"{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}");
                Door.GotoXY(column, ++r);
                Door.Write($"{SPACE}JOKER{SPACE}");
                break;
        }
        // The card shadow is two rows taller than the die shadow to match the five-row face. With
        // shadow false nothing is drawn beside or under the card, so a shadow left there by an
        // earlier draw stays on screen.
        if (shadow)
        {
            // draw shadow
            Door.TextColor(8);
            Door.TextBackground(Door.BLACK);
            r = row;
            // The shadow column at column + 7 runs from row to row + 4. It starts with a
            // lower-half block and continues with four full blocks.
            Door.GotoXY(column + 7, r);
            Door.Write($"{LOWERHALFBLOCK}");
            Door.GotoXY(column + 7, ++r);
            Door.Write($"{FULLBLOCK}");
            Door.GotoXY(column + 7, ++r);
            Door.Write($"{FULLBLOCK}");
            Door.GotoXY(column + 7, ++r);
            Door.Write($"{FULLBLOCK}");
            Door.GotoXY(column + 7, ++r);
            Door.Write($"{FULLBLOCK}");
            // The bottom strip is on row + 5, one row under the last face row, and runs from
            // column to column + 7.
            Door.GotoXY(column, ++r);
            Door.Write($"{SPACE}{UPPERHALFBLOCK}{UPPERHALFBLOCK}{UPPERHALFBLOCK}{UPPERHALFBLOCK}{UPPERHALFBLOCK}{UPPERHALFBLOCK}{UPPERHALFBLOCK}");
        }
    }
    /// <summary>
    /// Picks a random rank and suit and draws that card the same way as the other overload, but
    /// returns only the rank. The suit is chosen and drawn inside this method and cannot be
    /// recovered from the result. lowAce widens the range down to 1, and joker widens it up to 15.
    /// </summary>
    public static int DrawCard(short column, short row, int background, bool shadow, bool joker, bool lowAce)
    {
        int card;
        // The default range 2 to 14 gives thirteen ranks, with the ace as 14. For example, lowAce
        // true and joker false gives Random(1, 14), where both 1 and 14 draw an ace. Both flags
        // true gives Random(1, 15), fifteen possible values.
        int cardMin = 2;
        int cardMax = 14;
        if (lowAce)
        {
            cardMin = 1;
        }
        if (joker)
        {
            cardMax = 15;
        }
        // Every value in the range is equally likely. When lowAce is true, an ace (1 or 14) comes
        // up twice as often as any other rank.
        card = Random(cardMin, cardMax);
        // The suit is rolled even for a joker. This consumes a value from the shared generator and
        // sets the colour of the joker face.
        int suitNumber = Random(1, 4);
        char suit = HEART;
        int r = row;
        short color = 0;
        switch (suitNumber)
        {
            case 1:
                suit = HEART;
                color = Door.RED;
                break;
            case 2:
                suit = DIAMOND;
                color = Door.RED;
                break;
            case 3:
                suit = CLUB;
                color = Door.BLACK;
                break;
            case 4:
                suit = SPADE;
                color = Door.BLACK;
                break;
        }
        Door.TextColor(color);
        Door.TextBackground(background);

        // These face layouts repeat those in the explicit-rank DrawCard overload. An edit to one
        // overload's layout has to be made in the other as well.
        switch (card)
        {
            case 1: // ace    
                Door.GotoXY(column, row);
                Door.Write($"{SPACE}A{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}");
                Door.GotoXY(column, ++r);
                Door.Write($"{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}");
                Door.GotoXY(column, ++r);
                Door.Write($"{SPACE}{SPACE}{SPACE}{suit}{SPACE}{SPACE}{SPACE}");
                Door.GotoXY(column, ++r);
                Door.Write($"{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}");
                Door.GotoXY(column, ++r);
                Door.Write($"{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}A{SPACE}");
                break;
            case 2:
            case 3:
            case 4:
            case 5:
            case 6:
            case 7:
            case 8:
            case 9:
            case 10:
                Door.GotoXY(column, row);
                Door.Write($"{SPACE}{card}{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}");
                Door.GotoXY(column, ++r);
                Door.Write($"{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}");
                Door.GotoXY(column, ++r);
                Door.Write($"{SPACE}{SPACE}{SPACE}{suit}{SPACE}{SPACE}{SPACE}");
                Door.GotoXY(column, ++r);
                Door.Write($"{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}");
                Door.GotoXY(column, ++r);
                Door.Write($"{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}{card}{SPACE}");
                break;
            case 11: // jack
                Door.GotoXY(column, row);
                Door.Write($"{SPACE}J{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}");
                Door.GotoXY(column, ++r);
                Door.Write($"{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}");
                Door.GotoXY(column, ++r);
                Door.Write($"{SPACE}{SPACE}{SPACE}{suit}{SPACE}{SPACE}{SPACE}");
                Door.GotoXY(column, ++r);
                Door.Write($"{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}");
                Door.GotoXY(column, ++r);
                Door.Write($"{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}J{SPACE}");
                break;
            case 12: // queen
                Door.GotoXY(column, row);
                Door.Write($"{SPACE}Q{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}");
                Door.GotoXY(column, ++r);
                Door.Write($"{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}");
                Door.GotoXY(column, ++r);
                Door.Write($"{SPACE}{SPACE}{SPACE}{suit}{SPACE}{SPACE}{SPACE}");
                Door.GotoXY(column, ++r);
                Door.Write($"{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}");
                Door.GotoXY(column, ++r);
                Door.Write($"{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}Q{SPACE}");
                break;
            case 13: // king
                Door.GotoXY(column, row);
                Door.Write($"{SPACE}K{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}");
                Door.GotoXY(column, ++r);
                Door.Write($"{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}");
                Door.GotoXY(column, ++r);
                Door.Write($"{SPACE}{SPACE}{SPACE}{suit}{SPACE}{SPACE}{SPACE}");
                Door.GotoXY(column, ++r);
                Door.Write($"{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}");
                Door.GotoXY(column, ++r);
                Door.Write($"{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}K{SPACE}");
                break;
            case 14: // ace
                Door.GotoXY(column, row);
                Door.Write($"{SPACE}A{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}");
                Door.GotoXY(column, ++r);
                Door.Write($"{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}");
                Door.GotoXY(column, ++r);
                Door.Write($"{SPACE}{SPACE}{SPACE}{suit}{SPACE}{SPACE}{SPACE}");
                Door.GotoXY(column, ++r);
                Door.Write($"{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}");
                Door.GotoXY(column, ++r);
                Door.Write($"{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}A{SPACE}");
                break;
            case 15: // joker
                Door.GotoXY(column, row);
                Door.Write($"{SPACE}JOKER{SPACE}");
                Door.GotoXY(column, ++r);
                Door.Write($"{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}");
                Door.GotoXY(column, ++r);
                Door.Write($"{SPACE}{SPACE}{SPACE}\u0002{SPACE}{SPACE}{SPACE}");
                Door.GotoXY(column, ++r);
                Door.Write($"{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}");
                Door.GotoXY(column, ++r);
                Door.Write($"{SPACE}JOKER{SPACE}");
                break;
        }
        // As in the other overload, shadow false draws nothing here, and shadow true covers column
        // + 7 from row to row + 4 plus the bottom strip on row + 5.
        if (shadow)
        {
            // draw shadow
            Door.TextColor(8);
            Door.TextBackground(Door.BLACK);
            r = row;
            Door.GotoXY(column + 7, r);
            Door.Write($"{LOWERHALFBLOCK}");
            Door.GotoXY(column + 7, ++r);
            Door.Write($"{FULLBLOCK}");
            Door.GotoXY(column + 7, ++r);
            Door.Write($"{FULLBLOCK}");
            Door.GotoXY(column + 7, ++r);
            Door.Write($"{FULLBLOCK}");
            Door.GotoXY(column + 7, ++r);
            Door.Write($"{FULLBLOCK}");
            Door.GotoXY(column, ++r);
            Door.Write($"{SPACE}{UPPERHALFBLOCK}{UPPERHALFBLOCK}{UPPERHALFBLOCK}{UPPERHALFBLOCK}{UPPERHALFBLOCK}{UPPERHALFBLOCK}{UPPERHALFBLOCK}");
        }
        // The result is one of 1 to 15, limited by the cardMin and cardMax chosen above. The suit
        // is not part of it.
        return card;
    }
    /// <summary>
    /// Writes line times times at the current cursor position with the current colours, without
    /// moving the cursor in between. A times of zero or less writes nothing.
    /// </summary>
    public static void WriteMulti(string line, short times)
    {
        for (short indx = 0; indx < times; indx++)
        {
            Door.Write(line);
        }
    }
    /// <summary>
    /// Draws a 7-wide by 9-high framed box. Its top part shows a digit from "1" to "9" built from
    /// line characters, followed by a lower-half row, three shaded rows and a bottom border. Any
    /// other alphanum, including "" and null, matches no case. The digit rows are then skipped and
    /// the rest of the box moves up three rows, while the shadow keeps the full nine-row size.
    /// </summary>
    public static void DrawBox(string alphanum, int column, int row, int foreground, int background, bool shadow)
    {
        // c stays fixed as the left edge. r is post-incremented after each GotoXY, so every row
        // goes one line below the previous one and the first row is row itself.
        int c = column;
        int r = row;
        Door.TextColor(foreground);
        Door.TextBackground(background);
        // The top border runs from column to column + 6, with the corners in the first and last
        // cells and five horizontal cells between them.
        Door.GotoXY(c, r++);
        Door.Write($"{BOXSINGLEDOWNSINGLERIGHT}{BOXSINGLEHORIZONTAL}{BOXSINGLEHORIZONTAL}{BOXSINGLEHORIZONTAL}{BOXSINGLEHORIZONTAL}{BOXSINGLEHORIZONTAL}{BOXSINGLEDOWNSINGLELEFT}");

        // Each digit takes three rows inside the frame, on row + 1 to row + 3, and every row keeps
        // the vertical border in its first and last cells.
        switch (alphanum)
        {
            // For "1", the centre cell draws a short double-line stroke from top to bottom. The
            // other digits use cells 2 to 4 for their strokes.
            case "1":
                Door.GotoXY(c, r++);
                Door.Write($"{BOXSINGLEVERTICAL}{SPACE}{SPACE}{BOXDOUBLEDOWNSINGLELEFT}{SPACE}{SPACE}{BOXSINGLEVERTICAL}");
                Door.GotoXY(c, r++);
                Door.Write($"{BOXSINGLEVERTICAL}{SPACE}{SPACE}{BOXDOUBLEVERTICAL}{SPACE}{SPACE}{BOXSINGLEVERTICAL}");
                Door.GotoXY(c, r++);
                Door.Write($"{BOXSINGLEVERTICAL}{SPACE}{SPACE}{BOXDOUBLEUPSINGLERIGHT}{SPACE}{SPACE}{BOXSINGLEVERTICAL}");
                break;
            case "2":
                Door.GotoXY(c, r++);
                Door.Write($"{BOXSINGLEVERTICAL}{SPACE}{BOXSINGLEHORIZONTAL}{BOXSINGLEHORIZONTAL}{BOXDOUBLEDOWNSINGLELEFT}{SPACE}{BOXSINGLEVERTICAL}");
                Door.GotoXY(c, r++);
                Door.Write($"{BOXSINGLEVERTICAL}{SPACE}{BOXDOUBLEDOWNSINGLERIGHT}{BOXSINGLEHORIZONTAL}{BOXDOUBLEUPSINGLELEFT}{SPACE}{BOXSINGLEVERTICAL}");
                Door.GotoXY(c, r++);
                Door.Write($"{BOXSINGLEVERTICAL}{SPACE}{BOXDOUBLEUPSINGLERIGHT}{BOXSINGLEHORIZONTAL}{BOXSINGLEHORIZONTAL}{SPACE}{BOXSINGLEVERTICAL}");
                break;
            case "3":
                Door.GotoXY(c, r++);
                Door.Write($"{BOXSINGLEVERTICAL}{SPACE}{BOXSINGLEHORIZONTAL}{BOXSINGLEHORIZONTAL}{BOXDOUBLEDOWNSINGLELEFT}{SPACE}{BOXSINGLEVERTICAL}");
                Door.GotoXY(c, r++);
                Door.Write($"{BOXSINGLEVERTICAL}{SPACE}{BOXSINGLEHORIZONTAL}{BOXSINGLEHORIZONTAL}{BOXDOUBLEVERTICALSINGLELEFT}{SPACE}{BOXSINGLEVERTICAL}");
                Door.GotoXY(c, r++);
                Door.Write($"{BOXSINGLEVERTICAL}{SPACE}{BOXSINGLEHORIZONTAL}{BOXSINGLEHORIZONTAL}{BOXDOUBLEUPSINGLELEFT}{SPACE}{BOXSINGLEVERTICAL}");
                break;
            case "4":
                Door.GotoXY(c, r++);
                Door.Write($"{BOXSINGLEVERTICAL}{SPACE}{BOXDOUBLEDOWNSINGLELEFT}{SPACE}{BOXDOUBLEDOWNSINGLERIGHT}{SPACE}{BOXSINGLEVERTICAL}");
                Door.GotoXY(c, r++);
                Door.Write($"{BOXSINGLEVERTICAL}{SPACE}{BOXDOUBLEUPSINGLERIGHT}{BOXSINGLEHORIZONTAL}{BOXDOUBLEVERTICALSINGLELEFT}{SPACE}{BOXSINGLEVERTICAL}");
                Door.GotoXY(c, r++);
                Door.Write($"{BOXSINGLEVERTICAL}{SPACE}{SPACE}{SPACE}{BOXDOUBLEUPSINGLERIGHT}{SPACE}{BOXSINGLEVERTICAL}");
                break;
            case "5":
                Door.GotoXY(c, r++);
                Door.Write($"{BOXSINGLEVERTICAL}{SPACE}{BOXDOUBLEDOWNSINGLERIGHT}{BOXSINGLEHORIZONTAL}{BOXSINGLEHORIZONTAL}{SPACE}{BOXSINGLEVERTICAL}");
                Door.GotoXY(c, r++);
                Door.Write($"{BOXSINGLEVERTICAL}{SPACE}{BOXDOUBLEUPSINGLERIGHT}{BOXSINGLEHORIZONTAL}{BOXDOUBLEDOWNSINGLELEFT}{SPACE}{BOXSINGLEVERTICAL}");
                Door.GotoXY(c, r++);
                Door.Write($"{BOXSINGLEVERTICAL}{SPACE}{BOXSINGLEHORIZONTAL}{BOXSINGLEHORIZONTAL}{BOXDOUBLEUPSINGLELEFT}{SPACE}{BOXSINGLEVERTICAL}");
                break;
            case "6":
                Door.GotoXY(c, r++);
                Door.Write($"{BOXSINGLEVERTICAL}{SPACE}{BOXDOUBLEDOWNSINGLERIGHT}{BOXSINGLEHORIZONTAL}{BOXSINGLEHORIZONTAL}{SPACE}{BOXSINGLEVERTICAL}");
                Door.GotoXY(c, r++);
                Door.Write($"{BOXSINGLEVERTICAL}{SPACE}{BOXDOUBLEVERTICALSINGLERIGHT}{BOXSINGLEHORIZONTAL}{BOXDOUBLEDOWNSINGLELEFT}{SPACE}{BOXSINGLEVERTICAL}");
                Door.GotoXY(c, r++);
                Door.Write($"{BOXSINGLEVERTICAL}{SPACE}{BOXDOUBLEUPSINGLERIGHT}{BOXSINGLEHORIZONTAL}{BOXDOUBLEUPSINGLELEFT}{SPACE}{BOXSINGLEVERTICAL}");
                break;
            case "7":
                Door.GotoXY(c, r++);
                Door.Write($"{BOXSINGLEVERTICAL}{SPACE}{BOXSINGLEHORIZONTAL}{BOXSINGLEHORIZONTAL}{BOXDOUBLEDOWNSINGLELEFT}{SPACE}{BOXSINGLEVERTICAL}");
                Door.GotoXY(c, r++);
                Door.Write($"{BOXSINGLEVERTICAL}{SPACE}{SPACE}{SPACE}{BOXDOUBLEVERTICAL}{SPACE}{BOXSINGLEVERTICAL}");
                Door.GotoXY(c, r++);
                Door.Write($"{BOXSINGLEVERTICAL}{SPACE}{SPACE}{SPACE}{BOXDOUBLEUPSINGLERIGHT}{SPACE}{BOXSINGLEVERTICAL}");
                break;
            case "8":
                Door.GotoXY(c, r++);
                Door.Write($"{BOXSINGLEVERTICAL}{SPACE}{BOXDOUBLEDOWNSINGLERIGHT}{BOXSINGLEHORIZONTAL}{BOXDOUBLEDOWNSINGLELEFT}{SPACE}{BOXSINGLEVERTICAL}");
                Door.GotoXY(c, r++);
                Door.Write($"{BOXSINGLEVERTICAL}{SPACE}{BOXDOUBLEVERTICALSINGLERIGHT}{BOXSINGLEHORIZONTAL}{BOXDOUBLEVERTICALSINGLELEFT}{SPACE}{BOXSINGLEVERTICAL}");
                Door.GotoXY(c, r++);
                Door.Write($"{BOXSINGLEVERTICAL}{SPACE}{BOXDOUBLEUPSINGLERIGHT}{BOXSINGLEHORIZONTAL}{BOXDOUBLEUPSINGLELEFT}{SPACE}{BOXSINGLEVERTICAL}");
                break;
            case "9":
                Door.GotoXY(c, r++);
                Door.Write($"{BOXSINGLEVERTICAL}{SPACE}{BOXDOUBLEDOWNSINGLERIGHT}{BOXSINGLEHORIZONTAL}{BOXDOUBLEDOWNSINGLELEFT}{SPACE}{BOXSINGLEVERTICAL}");
                Door.GotoXY(c, r++);
                Door.Write($"{BOXSINGLEVERTICAL}{SPACE}{BOXDOUBLEUPSINGLERIGHT}{BOXSINGLEHORIZONTAL}{BOXDOUBLEVERTICALSINGLELEFT}{SPACE}{BOXSINGLEVERTICAL}");
                Door.GotoXY(c, r++);
                Door.Write($"{BOXSINGLEVERTICAL}{SPACE}{BOXSINGLEHORIZONTAL}{BOXSINGLEHORIZONTAL}{BOXDOUBLEUPSINGLELEFT}{SPACE}{BOXSINGLEVERTICAL}");
                break;
        }

        // This row follows straight after the digit rows, so it lands on row + 4 for digits 1 to 9
        // and on row + 1 when alphanum matched no case.
        Door.GotoXY(c, r++);
        Door.Write($"{BOXSINGLEVERTICAL}{LOWERHALFBLOCK}{LOWERHALFBLOCK}{LOWERHALFBLOCK}{LOWERHALFBLOCK}{LOWERHALFBLOCK}{BOXSINGLEVERTICAL}");
        // The three shaded rows change colour in the middle of each row. The border goes out in
        // foreground, the five shaded cells in colour 8, and the right border in foreground again.
        Door.GotoXY(c, r++);
        Door.Write($"{BOXSINGLEVERTICAL}");
        // Only the foreground changes here. The shaded cells keep the background set at the start.
        Door.TextColor(8);
        Door.Write($"{DARKSHADEDBLOCK}{DARKSHADEDBLOCK}{DARKSHADEDBLOCK}{DARKSHADEDBLOCK}{DARKSHADEDBLOCK}");
        // Switching back before the right border keeps the frame in one colour. Without it, the
        // border and every following row would come out in colour 8.
        Door.TextColor(foreground);
        Door.Write($"{BOXSINGLEVERTICAL}");
        Door.GotoXY(c, r++);
        Door.Write($"{BOXSINGLEVERTICAL}");
        Door.TextColor(8);
        Door.Write($"{DARKSHADEDBLOCK}{DARKSHADEDBLOCK}{DARKSHADEDBLOCK}{DARKSHADEDBLOCK}{DARKSHADEDBLOCK}");
        Door.TextColor(foreground);
        Door.Write($"{BOXSINGLEVERTICAL}");
        Door.GotoXY(c, r++);
        Door.Write($"{BOXSINGLEVERTICAL}");
        Door.TextColor(8);
        Door.Write($"{DARKSHADEDBLOCK}{DARKSHADEDBLOCK}{DARKSHADEDBLOCK}{DARKSHADEDBLOCK}{DARKSHADEDBLOCK}");
        Door.TextColor(foreground);
        Door.Write($"{BOXSINGLEVERTICAL}");
        // The bottom border closes the box on row + 8 when a digit was drawn, giving nine rows in
        // all.
        Door.GotoXY(c, r++);
        Door.Write($"{BOXSINGLEUPSINGLERIGHT}{BOXSINGLEHORIZONTAL}{BOXSINGLEHORIZONTAL}{BOXSINGLEHORIZONTAL}{BOXSINGLEHORIZONTAL}{BOXSINGLEHORIZONTAL}{BOXSINGLELEFTSINGLEUP}");

        // The box shadow is drawn in colour 8 like the dice shadow, but on the box's own
        // background instead of black. With shadow false nothing is drawn in these cells.
        if (shadow)
        {
            Door.TextColor(8);
            // The background is set again because the box rows above never changed it, so this
            // keeps the shadow on the same background as the box.
            Door.TextBackground(background);
            // draw shadow
            r = row;
            Door.GotoXY(column + 7, r);
            Door.Write($"{LOWERHALFBLOCK}");
            // The lower-half block on row is followed by eight full blocks on row + 1 to row + 8.
            // That matches the nine rows of a box with a digit.
            for (int ctr = 0; ctr < 8; ctr++)
            {
                Door.GotoXY(column + 7, ++r);
                Door.Write($"{FULLBLOCK}");
            }
            // After the loop r is row + 8, so this strip goes on row + 9, directly under the
            // bottom border.
            Door.GotoXY(column, ++r);
            Door.Write($"{SPACE}{UPPERHALFBLOCK}{UPPERHALFBLOCK}{UPPERHALFBLOCK}{UPPERHALFBLOCK}{UPPERHALFBLOCK}{UPPERHALFBLOCK}{UPPERHALFBLOCK}");
        }
    }
    /// <summary>
    /// Draws the same box as DrawBox, with identical digit rows, shaded rows, frame and shadow, and
    /// the same handling of an unmatched alphanum. A change made to either one does not carry over
    /// to the other.
    /// </summary>
    public static void DrawBox12(string alphanum, int column, int row, int foreground, int background, bool shadow)
    {
        int c = column;
        int r = row;
        Door.TextColor(foreground);
        Door.TextBackground(background);
        Door.GotoXY(c, r++);
        Door.Write($"{BOXSINGLEDOWNSINGLERIGHT}{BOXSINGLEHORIZONTAL}{BOXSINGLEHORIZONTAL}{BOXSINGLEHORIZONTAL}{BOXSINGLEHORIZONTAL}{BOXSINGLEHORIZONTAL}{BOXSINGLEDOWNSINGLELEFT}");

        switch (alphanum)
        {
            case "1":
                Door.GotoXY(c, r++);
                Door.Write($"{BOXSINGLEVERTICAL}{SPACE}{SPACE}{BOXDOUBLEDOWNSINGLELEFT}{SPACE}{SPACE}{BOXSINGLEVERTICAL}");
                Door.GotoXY(c, r++);
                Door.Write($"{BOXSINGLEVERTICAL}{SPACE}{SPACE}{BOXDOUBLEVERTICAL}{SPACE}{SPACE}{BOXSINGLEVERTICAL}");
                Door.GotoXY(c, r++);
                Door.Write($"{BOXSINGLEVERTICAL}{SPACE}{SPACE}{BOXDOUBLEUPSINGLERIGHT}{SPACE}{SPACE}{BOXSINGLEVERTICAL}");
                break;
            case "2":
                Door.GotoXY(c, r++);
                Door.Write($"{BOXSINGLEVERTICAL}{SPACE}{BOXSINGLEHORIZONTAL}{BOXSINGLEHORIZONTAL}{BOXDOUBLEDOWNSINGLELEFT}{SPACE}{BOXSINGLEVERTICAL}");
                Door.GotoXY(c, r++);
                Door.Write($"{BOXSINGLEVERTICAL}{SPACE}{BOXDOUBLEDOWNSINGLERIGHT}{BOXSINGLEHORIZONTAL}{BOXDOUBLEUPSINGLELEFT}{SPACE}{BOXSINGLEVERTICAL}");
                Door.GotoXY(c, r++);
                Door.Write($"{BOXSINGLEVERTICAL}{SPACE}{BOXDOUBLEUPSINGLERIGHT}{BOXSINGLEHORIZONTAL}{BOXSINGLEHORIZONTAL}{SPACE}{BOXSINGLEVERTICAL}");
                break;
            case "3":
                Door.GotoXY(c, r++);
                Door.Write($"{BOXSINGLEVERTICAL}{SPACE}{BOXSINGLEHORIZONTAL}{BOXSINGLEHORIZONTAL}{BOXDOUBLEDOWNSINGLELEFT}{SPACE}{BOXSINGLEVERTICAL}");
                Door.GotoXY(c, r++);
                Door.Write($"{BOXSINGLEVERTICAL}{SPACE}{BOXSINGLEHORIZONTAL}{BOXSINGLEHORIZONTAL}{BOXDOUBLEVERTICALSINGLELEFT}{SPACE}{BOXSINGLEVERTICAL}");
                Door.GotoXY(c, r++);
                Door.Write($"{BOXSINGLEVERTICAL}{SPACE}{BOXSINGLEHORIZONTAL}{BOXSINGLEHORIZONTAL}{BOXDOUBLEUPSINGLELEFT}{SPACE}{BOXSINGLEVERTICAL}");
                break;
            case "4":
                Door.GotoXY(c, r++);
                Door.Write($"{BOXSINGLEVERTICAL}{SPACE}{BOXDOUBLEDOWNSINGLELEFT}{SPACE}{BOXDOUBLEDOWNSINGLERIGHT}{SPACE}{BOXSINGLEVERTICAL}");
                Door.GotoXY(c, r++);
                Door.Write($"{BOXSINGLEVERTICAL}{SPACE}{BOXDOUBLEUPSINGLERIGHT}{BOXSINGLEHORIZONTAL}{BOXDOUBLEVERTICALSINGLELEFT}{SPACE}{BOXSINGLEVERTICAL}");
                Door.GotoXY(c, r++);
                Door.Write($"{BOXSINGLEVERTICAL}{SPACE}{SPACE}{SPACE}{BOXDOUBLEUPSINGLERIGHT}{SPACE}{BOXSINGLEVERTICAL}");
                break;
            case "5":
                Door.GotoXY(c, r++);
                Door.Write($"{BOXSINGLEVERTICAL}{SPACE}{BOXDOUBLEDOWNSINGLERIGHT}{BOXSINGLEHORIZONTAL}{BOXSINGLEHORIZONTAL}{SPACE}{BOXSINGLEVERTICAL}");
                Door.GotoXY(c, r++);
                Door.Write($"{BOXSINGLEVERTICAL}{SPACE}{BOXDOUBLEUPSINGLERIGHT}{BOXSINGLEHORIZONTAL}{BOXDOUBLEDOWNSINGLELEFT}{SPACE}{BOXSINGLEVERTICAL}");
                Door.GotoXY(c, r++);
                Door.Write($"{BOXSINGLEVERTICAL}{SPACE}{BOXSINGLEHORIZONTAL}{BOXSINGLEHORIZONTAL}{BOXDOUBLEUPSINGLELEFT}{SPACE}{BOXSINGLEVERTICAL}");
                break;
            case "6":
                Door.GotoXY(c, r++);
                Door.Write($"{BOXSINGLEVERTICAL}{SPACE}{BOXDOUBLEDOWNSINGLERIGHT}{BOXSINGLEHORIZONTAL}{BOXSINGLEHORIZONTAL}{SPACE}{BOXSINGLEVERTICAL}");
                Door.GotoXY(c, r++);
                Door.Write($"{BOXSINGLEVERTICAL}{SPACE}{BOXDOUBLEVERTICALSINGLERIGHT}{BOXSINGLEHORIZONTAL}{BOXDOUBLEDOWNSINGLELEFT}{SPACE}{BOXSINGLEVERTICAL}");
                Door.GotoXY(c, r++);
                Door.Write($"{BOXSINGLEVERTICAL}{SPACE}{BOXDOUBLEUPSINGLERIGHT}{BOXSINGLEHORIZONTAL}{BOXDOUBLEUPSINGLELEFT}{SPACE}{BOXSINGLEVERTICAL}");
                break;
            case "7":
                Door.GotoXY(c, r++);
                Door.Write($"{BOXSINGLEVERTICAL}{SPACE}{BOXSINGLEHORIZONTAL}{BOXSINGLEHORIZONTAL}{BOXDOUBLEDOWNSINGLELEFT}{SPACE}{BOXSINGLEVERTICAL}");
                Door.GotoXY(c, r++);
                Door.Write($"{BOXSINGLEVERTICAL}{SPACE}{SPACE}{SPACE}{BOXDOUBLEVERTICAL}{SPACE}{BOXSINGLEVERTICAL}");
                Door.GotoXY(c, r++);
                Door.Write($"{BOXSINGLEVERTICAL}{SPACE}{SPACE}{SPACE}{BOXDOUBLEUPSINGLERIGHT}{SPACE}{BOXSINGLEVERTICAL}");
                break;
            case "8":
                Door.GotoXY(c, r++);
                Door.Write($"{BOXSINGLEVERTICAL}{SPACE}{BOXDOUBLEDOWNSINGLERIGHT}{BOXSINGLEHORIZONTAL}{BOXDOUBLEDOWNSINGLELEFT}{SPACE}{BOXSINGLEVERTICAL}");
                Door.GotoXY(c, r++);
                Door.Write($"{BOXSINGLEVERTICAL}{SPACE}{BOXDOUBLEVERTICALSINGLERIGHT}{BOXSINGLEHORIZONTAL}{BOXDOUBLEVERTICALSINGLELEFT}{SPACE}{BOXSINGLEVERTICAL}");
                Door.GotoXY(c, r++);
                Door.Write($"{BOXSINGLEVERTICAL}{SPACE}{BOXDOUBLEUPSINGLERIGHT}{BOXSINGLEHORIZONTAL}{BOXDOUBLEUPSINGLELEFT}{SPACE}{BOXSINGLEVERTICAL}");
                break;
            case "9":
                Door.GotoXY(c, r++);
                Door.Write($"{BOXSINGLEVERTICAL}{SPACE}{BOXDOUBLEDOWNSINGLERIGHT}{BOXSINGLEHORIZONTAL}{BOXDOUBLEDOWNSINGLELEFT}{SPACE}{BOXSINGLEVERTICAL}");
                Door.GotoXY(c, r++);
                Door.Write($"{BOXSINGLEVERTICAL}{SPACE}{BOXDOUBLEUPSINGLERIGHT}{BOXSINGLEHORIZONTAL}{BOXDOUBLEVERTICALSINGLELEFT}{SPACE}{BOXSINGLEVERTICAL}");
                Door.GotoXY(c, r++);
                Door.Write($"{BOXSINGLEVERTICAL}{SPACE}{BOXSINGLEHORIZONTAL}{BOXSINGLEHORIZONTAL}{BOXDOUBLEUPSINGLELEFT}{SPACE}{BOXSINGLEVERTICAL}");
                break;
        }

        Door.GotoXY(c, r++);
        Door.Write($"{BOXSINGLEVERTICAL}{LOWERHALFBLOCK}{LOWERHALFBLOCK}{LOWERHALFBLOCK}{LOWERHALFBLOCK}{LOWERHALFBLOCK}{BOXSINGLEVERTICAL}");
        Door.GotoXY(c, r++);
        Door.Write($"{BOXSINGLEVERTICAL}");
        Door.TextColor(8);
        Door.Write($"{DARKSHADEDBLOCK}{DARKSHADEDBLOCK}{DARKSHADEDBLOCK}{DARKSHADEDBLOCK}{DARKSHADEDBLOCK}");
        Door.TextColor(foreground);
        Door.Write($"{BOXSINGLEVERTICAL}");
        Door.GotoXY(c, r++);
        Door.Write($"{BOXSINGLEVERTICAL}");
        Door.TextColor(8);
        Door.Write($"{DARKSHADEDBLOCK}{DARKSHADEDBLOCK}{DARKSHADEDBLOCK}{DARKSHADEDBLOCK}{DARKSHADEDBLOCK}");
        Door.TextColor(foreground);
        Door.Write($"{BOXSINGLEVERTICAL}");
        Door.GotoXY(c, r++);
        Door.Write($"{BOXSINGLEVERTICAL}");
        Door.TextColor(8);
        Door.Write($"{DARKSHADEDBLOCK}{DARKSHADEDBLOCK}{DARKSHADEDBLOCK}{DARKSHADEDBLOCK}{DARKSHADEDBLOCK}");
        Door.TextColor(foreground);
        Door.Write($"{BOXSINGLEVERTICAL}");
        Door.GotoXY(c, r++);
        Door.Write($"{BOXSINGLEUPSINGLERIGHT}{BOXSINGLEHORIZONTAL}{BOXSINGLEHORIZONTAL}{BOXSINGLEHORIZONTAL}{BOXSINGLEHORIZONTAL}{BOXSINGLEHORIZONTAL}{BOXSINGLELEFTSINGLEUP}");

        if (shadow)
        {
            Door.TextColor(8);
            Door.TextBackground(background);
            // draw shadow
            r = row;
            Door.GotoXY(column + 7, r);
            Door.Write($"{LOWERHALFBLOCK}");
            for (int ctr = 0; ctr < 8; ctr++)
            {
                Door.GotoXY(column + 7, ++r);
                Door.Write($"{FULLBLOCK}");
            }
            Door.GotoXY(column, ++r);
            Door.Write($"{SPACE}{UPPERHALFBLOCK}{UPPERHALFBLOCK}{UPPERHALFBLOCK}{UPPERHALFBLOCK}{UPPERHALFBLOCK}{UPPERHALFBLOCK}{UPPERHALFBLOCK}");
        }
    }
    /// <summary>
    /// Draws the same box as DrawBox and DrawBox12, line for line, including the nine-row frame and
    /// the eight-block shadow. Each of the three has to be edited separately to stay in step.
    /// </summary>
    public static void DrawGrid(string alphanum, int column, int row, int foreground, int background, bool shadow)
    {
        int c = column;
        int r = row;
        Door.TextColor(foreground);
        Door.TextBackground(background);
        Door.GotoXY(c, r++);
        Door.Write($"{BOXSINGLEDOWNSINGLERIGHT}{BOXSINGLEHORIZONTAL}{BOXSINGLEHORIZONTAL}{BOXSINGLEHORIZONTAL}{BOXSINGLEHORIZONTAL}{BOXSINGLEHORIZONTAL}{BOXSINGLEDOWNSINGLELEFT}");

        switch (alphanum)
        {
            case "1":
                Door.GotoXY(c, r++);
                Door.Write($"{BOXSINGLEVERTICAL}{SPACE}{SPACE}{BOXDOUBLEDOWNSINGLELEFT}{SPACE}{SPACE}{BOXSINGLEVERTICAL}");
                Door.GotoXY(c, r++);
                Door.Write($"{BOXSINGLEVERTICAL}{SPACE}{SPACE}{BOXDOUBLEVERTICAL}{SPACE}{SPACE}{BOXSINGLEVERTICAL}");
                Door.GotoXY(c, r++);
                Door.Write($"{BOXSINGLEVERTICAL}{SPACE}{SPACE}{BOXDOUBLEUPSINGLERIGHT}{SPACE}{SPACE}{BOXSINGLEVERTICAL}");
                break;
            case "2":
                Door.GotoXY(c, r++);
                Door.Write($"{BOXSINGLEVERTICAL}{SPACE}{BOXSINGLEHORIZONTAL}{BOXSINGLEHORIZONTAL}{BOXDOUBLEDOWNSINGLELEFT}{SPACE}{BOXSINGLEVERTICAL}");
                Door.GotoXY(c, r++);
                Door.Write($"{BOXSINGLEVERTICAL}{SPACE}{BOXDOUBLEDOWNSINGLERIGHT}{BOXSINGLEHORIZONTAL}{BOXDOUBLEUPSINGLELEFT}{SPACE}{BOXSINGLEVERTICAL}");
                Door.GotoXY(c, r++);
                Door.Write($"{BOXSINGLEVERTICAL}{SPACE}{BOXDOUBLEUPSINGLERIGHT}{BOXSINGLEHORIZONTAL}{BOXSINGLEHORIZONTAL}{SPACE}{BOXSINGLEVERTICAL}");
                break;
            case "3":
                Door.GotoXY(c, r++);
                Door.Write($"{BOXSINGLEVERTICAL}{SPACE}{BOXSINGLEHORIZONTAL}{BOXSINGLEHORIZONTAL}{BOXDOUBLEDOWNSINGLELEFT}{SPACE}{BOXSINGLEVERTICAL}");
                Door.GotoXY(c, r++);
                Door.Write($"{BOXSINGLEVERTICAL}{SPACE}{BOXSINGLEHORIZONTAL}{BOXSINGLEHORIZONTAL}{BOXDOUBLEVERTICALSINGLELEFT}{SPACE}{BOXSINGLEVERTICAL}");
                Door.GotoXY(c, r++);
                Door.Write($"{BOXSINGLEVERTICAL}{SPACE}{BOXSINGLEHORIZONTAL}{BOXSINGLEHORIZONTAL}{BOXDOUBLEUPSINGLELEFT}{SPACE}{BOXSINGLEVERTICAL}");
                break;
            case "4":
                Door.GotoXY(c, r++);
                Door.Write($"{BOXSINGLEVERTICAL}{SPACE}{BOXDOUBLEDOWNSINGLELEFT}{SPACE}{BOXDOUBLEDOWNSINGLERIGHT}{SPACE}{BOXSINGLEVERTICAL}");
                Door.GotoXY(c, r++);
                Door.Write($"{BOXSINGLEVERTICAL}{SPACE}{BOXDOUBLEUPSINGLERIGHT}{BOXSINGLEHORIZONTAL}{BOXDOUBLEVERTICALSINGLELEFT}{SPACE}{BOXSINGLEVERTICAL}");
                Door.GotoXY(c, r++);
                Door.Write($"{BOXSINGLEVERTICAL}{SPACE}{SPACE}{SPACE}{BOXDOUBLEUPSINGLERIGHT}{SPACE}{BOXSINGLEVERTICAL}");
                break;
            case "5":
                Door.GotoXY(c, r++);
                Door.Write($"{BOXSINGLEVERTICAL}{SPACE}{BOXDOUBLEDOWNSINGLERIGHT}{BOXSINGLEHORIZONTAL}{BOXSINGLEHORIZONTAL}{SPACE}{BOXSINGLEVERTICAL}");
                Door.GotoXY(c, r++);
                Door.Write($"{BOXSINGLEVERTICAL}{SPACE}{BOXDOUBLEUPSINGLERIGHT}{BOXSINGLEHORIZONTAL}{BOXDOUBLEDOWNSINGLELEFT}{SPACE}{BOXSINGLEVERTICAL}");
                Door.GotoXY(c, r++);
                Door.Write($"{BOXSINGLEVERTICAL}{SPACE}{BOXSINGLEHORIZONTAL}{BOXSINGLEHORIZONTAL}{BOXDOUBLEUPSINGLELEFT}{SPACE}{BOXSINGLEVERTICAL}");
                break;
            case "6":
                Door.GotoXY(c, r++);
                Door.Write($"{BOXSINGLEVERTICAL}{SPACE}{BOXDOUBLEDOWNSINGLERIGHT}{BOXSINGLEHORIZONTAL}{BOXSINGLEHORIZONTAL}{SPACE}{BOXSINGLEVERTICAL}");
                Door.GotoXY(c, r++);
                Door.Write($"{BOXSINGLEVERTICAL}{SPACE}{BOXDOUBLEVERTICALSINGLERIGHT}{BOXSINGLEHORIZONTAL}{BOXDOUBLEDOWNSINGLELEFT}{SPACE}{BOXSINGLEVERTICAL}");
                Door.GotoXY(c, r++);
                Door.Write($"{BOXSINGLEVERTICAL}{SPACE}{BOXDOUBLEUPSINGLERIGHT}{BOXSINGLEHORIZONTAL}{BOXDOUBLEUPSINGLELEFT}{SPACE}{BOXSINGLEVERTICAL}");
                break;
            case "7":
                Door.GotoXY(c, r++);
                Door.Write($"{BOXSINGLEVERTICAL}{SPACE}{BOXSINGLEHORIZONTAL}{BOXSINGLEHORIZONTAL}{BOXDOUBLEDOWNSINGLELEFT}{SPACE}{BOXSINGLEVERTICAL}");
                Door.GotoXY(c, r++);
                Door.Write($"{BOXSINGLEVERTICAL}{SPACE}{SPACE}{SPACE}{BOXDOUBLEVERTICAL}{SPACE}{BOXSINGLEVERTICAL}");
                Door.GotoXY(c, r++);
                Door.Write($"{BOXSINGLEVERTICAL}{SPACE}{SPACE}{SPACE}{BOXDOUBLEUPSINGLERIGHT}{SPACE}{BOXSINGLEVERTICAL}");
                break;
            case "8":
                Door.GotoXY(c, r++);
                Door.Write($"{BOXSINGLEVERTICAL}{SPACE}{BOXDOUBLEDOWNSINGLERIGHT}{BOXSINGLEHORIZONTAL}{BOXDOUBLEDOWNSINGLELEFT}{SPACE}{BOXSINGLEVERTICAL}");
                Door.GotoXY(c, r++);
                Door.Write($"{BOXSINGLEVERTICAL}{SPACE}{BOXDOUBLEVERTICALSINGLERIGHT}{BOXSINGLEHORIZONTAL}{BOXDOUBLEVERTICALSINGLELEFT}{SPACE}{BOXSINGLEVERTICAL}");
                Door.GotoXY(c, r++);
                Door.Write($"{BOXSINGLEVERTICAL}{SPACE}{BOXDOUBLEUPSINGLERIGHT}{BOXSINGLEHORIZONTAL}{BOXDOUBLEUPSINGLELEFT}{SPACE}{BOXSINGLEVERTICAL}");
                break;
            case "9":
                Door.GotoXY(c, r++);
                Door.Write($"{BOXSINGLEVERTICAL}{SPACE}{BOXDOUBLEDOWNSINGLERIGHT}{BOXSINGLEHORIZONTAL}{BOXDOUBLEDOWNSINGLELEFT}{SPACE}{BOXSINGLEVERTICAL}");
                Door.GotoXY(c, r++);
                Door.Write($"{BOXSINGLEVERTICAL}{SPACE}{BOXDOUBLEUPSINGLERIGHT}{BOXSINGLEHORIZONTAL}{BOXDOUBLEVERTICALSINGLELEFT}{SPACE}{BOXSINGLEVERTICAL}");
                Door.GotoXY(c, r++);
                Door.Write($"{BOXSINGLEVERTICAL}{SPACE}{BOXSINGLEHORIZONTAL}{BOXSINGLEHORIZONTAL}{BOXDOUBLEUPSINGLELEFT}{SPACE}{BOXSINGLEVERTICAL}");
                break;
        }

        Door.GotoXY(c, r++);
        Door.Write($"{BOXSINGLEVERTICAL}{LOWERHALFBLOCK}{LOWERHALFBLOCK}{LOWERHALFBLOCK}{LOWERHALFBLOCK}{LOWERHALFBLOCK}{BOXSINGLEVERTICAL}");
        Door.GotoXY(c, r++);
        Door.Write($"{BOXSINGLEVERTICAL}");
        Door.TextColor(8);
        Door.Write($"{DARKSHADEDBLOCK}{DARKSHADEDBLOCK}{DARKSHADEDBLOCK}{DARKSHADEDBLOCK}{DARKSHADEDBLOCK}");
        Door.TextColor(foreground);
        Door.Write($"{BOXSINGLEVERTICAL}");
        Door.GotoXY(c, r++);
        Door.Write($"{BOXSINGLEVERTICAL}");
        Door.TextColor(8);
        Door.Write($"{DARKSHADEDBLOCK}{DARKSHADEDBLOCK}{DARKSHADEDBLOCK}{DARKSHADEDBLOCK}{DARKSHADEDBLOCK}");
        Door.TextColor(foreground);
        Door.Write($"{BOXSINGLEVERTICAL}");
        Door.GotoXY(c, r++);
        Door.Write($"{BOXSINGLEVERTICAL}");
        Door.TextColor(8);
        Door.Write($"{DARKSHADEDBLOCK}{DARKSHADEDBLOCK}{DARKSHADEDBLOCK}{DARKSHADEDBLOCK}{DARKSHADEDBLOCK}");
        Door.TextColor(foreground);
        Door.Write($"{BOXSINGLEVERTICAL}");
        Door.GotoXY(c, r++);
        Door.Write($"{BOXSINGLEUPSINGLERIGHT}{BOXSINGLEHORIZONTAL}{BOXSINGLEHORIZONTAL}{BOXSINGLEHORIZONTAL}{BOXSINGLEHORIZONTAL}{BOXSINGLEHORIZONTAL}{BOXSINGLELEFTSINGLEUP}");

        if (shadow)
        {
            Door.TextColor(8);
            Door.TextBackground(background);
            // draw shadow
            r = row;
            Door.GotoXY(column + 7, r);
            Door.Write($"{LOWERHALFBLOCK}");
            for (int ctr = 0; ctr < 8; ctr++)
            {
                Door.GotoXY(column + 7, ++r);
                Door.Write($"{FULLBLOCK}");
            }
            Door.GotoXY(column, ++r);
            Door.Write($"{SPACE}{UPPERHALFBLOCK}{UPPERHALFBLOCK}{UPPERHALFBLOCK}{UPPERHALFBLOCK}{UPPERHALFBLOCK}{UPPERHALFBLOCK}{UPPERHALFBLOCK}");
        }
    }
    /// <summary>
    /// Draws a closed box with no digit. Below the top border it has a row of upper-half blocks,
    /// six shaded rows and a bottom border. That is nine rows at the same 7-column width as
    /// DrawBox, so drawing it at the same column and row covers every row of an earlier box.
    /// </summary>
    public static void ShutBox(int column, int row, int foreground, int background, bool shadow)
    {
        int c = column;
        int r = row;
        Door.TextColor(foreground);
        Door.TextBackground(background);
        Door.GotoXY(c, r++);
        Door.Write($"{BOXSINGLEDOWNSINGLERIGHT}{BOXSINGLEHORIZONTAL}{BOXSINGLEHORIZONTAL}{BOXSINGLEHORIZONTAL}{BOXSINGLEHORIZONTAL}{BOXSINGLEHORIZONTAL}{BOXSINGLEDOWNSINGLELEFT}");
        Door.GotoXY(c, r++);
        // Upper-half blocks in foreground take the place of the digit area and the lower-half row
        // of DrawBox, on row + 1.
        Door.Write($"{BOXSINGLEVERTICAL}{UPPERHALFBLOCK}{UPPERHALFBLOCK}{UPPERHALFBLOCK}{UPPERHALFBLOCK}{UPPERHALFBLOCK}{BOXSINGLEVERTICAL}");
        // Six shaded rows fill row + 2 to row + 7. Each row switches to colour 8 for its five
        // interior cells and back to foreground for the right border, as in DrawBox.
        for (int ctr = 0; ctr < 6; ctr++)
        {
            Door.GotoXY(c, r++);
            Door.Write($"{BOXSINGLEVERTICAL}");
            Door.TextColor(8);
            Door.Write($"{DARKSHADEDBLOCK}{DARKSHADEDBLOCK}{DARKSHADEDBLOCK}{DARKSHADEDBLOCK}{DARKSHADEDBLOCK}");
            Door.TextColor(foreground);
            Door.Write($"{BOXSINGLEVERTICAL}");
        }
        Door.GotoXY(c, r++);
        Door.Write($"{BOXSINGLEUPSINGLERIGHT}{BOXSINGLEHORIZONTAL}{BOXSINGLEHORIZONTAL}{BOXSINGLEHORIZONTAL}{BOXSINGLEHORIZONTAL}{BOXSINGLEHORIZONTAL}{BOXSINGLELEFTSINGLEUP}");

        if (shadow)
        {
            Door.TextColor(8);
            Door.TextBackground(background);
            // draw shadow
            r = row;
            Door.GotoXY(column + 7, r);
            Door.Write($"{LOWERHALFBLOCK}");
            // The same eight-block shadow as DrawBox, on the box's background, so a shadowed open
            // box and a shadowed closed box occupy the same cells.
            for (int ctr = 0; ctr < 8; ctr++)
            {
                Door.GotoXY(column + 7, ++r);
                Door.Write($"{FULLBLOCK}");
            }
            Door.GotoXY(column, ++r);
            Door.Write($"{SPACE}{UPPERHALFBLOCK}{UPPERHALFBLOCK}{UPPERHALFBLOCK}{UPPERHALFBLOCK}{UPPERHALFBLOCK}{UPPERHALFBLOCK}{UPPERHALFBLOCK}");
        }
    }
    /// <summary>
    /// Draws a number from 1 to 12 as a large 5-wide by 3-high figure made of full and upper-half
    /// blocks at column, row, then moves the cursor to parkX, parkY. Any other num draws nothing,
    /// but the cursor is still moved. The figure's own spaces are written in background, so it
    /// overwrites anything in that 5×3 area.
    /// </summary>
    public static void DrawNumber(int num, int column, int row, int foreground, int background, int parkX, int parkY)
    {
        int c = column;
        int r = row;
        Door.TextColor(foreground);
        Door.TextBackground(background);
        // Digits 1 to 9 use cells 1 to 3 with a blank cell on each side. 10 to 12 use all five
        // cells: a narrow 1 in cell 0 and the second digit in cells 2 to 4.
        switch (num)
        {
            // A single 1 is a vertical stroke in the centre cell, two full blocks tall, ending
            // with an upper-half block on the third row.
            case 1:
                Door.GotoXY(c, r++);
                Door.Write($"{SPACE}{SPACE}{FULLBLOCK}{SPACE}{SPACE}");
                Door.GotoXY(c, r++);
                Door.Write($"{SPACE}{SPACE}{FULLBLOCK}{SPACE}{SPACE}");
                Door.GotoXY(c, r++);
                Door.Write($"{SPACE}{SPACE}{UPPERHALFBLOCK}{SPACE}{SPACE}");
                break;
            case 2:
                Door.GotoXY(c, r++);
                Door.Write($"{SPACE}{UPPERHALFBLOCK}{UPPERHALFBLOCK}{FULLBLOCK}{SPACE}");
                Door.GotoXY(c, r++);
                Door.Write($"{SPACE}{FULLBLOCK}{UPPERHALFBLOCK}{UPPERHALFBLOCK}{SPACE}");
                Door.GotoXY(c, r++);
                Door.Write($"{SPACE}{UPPERHALFBLOCK}{UPPERHALFBLOCK}{UPPERHALFBLOCK}{SPACE}");
                break;
            case 3:
                Door.GotoXY(c, r++);
                Door.Write($"{SPACE}{UPPERHALFBLOCK}{UPPERHALFBLOCK}{FULLBLOCK}{SPACE}");
                Door.GotoXY(c, r++);
                Door.Write($"{SPACE}{UPPERHALFBLOCK}{UPPERHALFBLOCK}{FULLBLOCK}{SPACE}");
                Door.GotoXY(c, r++);
                Door.Write($"{SPACE}{UPPERHALFBLOCK}{UPPERHALFBLOCK}{UPPERHALFBLOCK}{SPACE}");
                break;
            case 4:
                Door.GotoXY(c, r++);
                Door.Write($"{SPACE}{FULLBLOCK}{SPACE}{FULLBLOCK}{SPACE}");
                Door.GotoXY(c, r++);
                Door.Write($"{SPACE}{UPPERHALFBLOCK}{UPPERHALFBLOCK}{FULLBLOCK}{SPACE}");
                Door.GotoXY(c, r++);
                Door.Write($"{SPACE}{SPACE}{SPACE}{UPPERHALFBLOCK}{SPACE}");
                break;
            case 5:
                Door.GotoXY(c, r++);
                Door.Write($"{SPACE}{FULLBLOCK}{UPPERHALFBLOCK}{UPPERHALFBLOCK}{SPACE}");
                Door.GotoXY(c, r++);
                Door.Write($"{SPACE}{UPPERHALFBLOCK}{UPPERHALFBLOCK}{FULLBLOCK}{SPACE}");
                Door.GotoXY(c, r++);
                Door.Write($"{SPACE}{UPPERHALFBLOCK}{UPPERHALFBLOCK}{UPPERHALFBLOCK}{SPACE}");
                break;
            case 6:
                Door.GotoXY(c, r++);
                Door.Write($"{SPACE}{FULLBLOCK}{UPPERHALFBLOCK}{UPPERHALFBLOCK}{SPACE}");
                Door.GotoXY(c, r++);
                Door.Write($"{SPACE}{FULLBLOCK}{UPPERHALFBLOCK}{FULLBLOCK}{SPACE}");
                Door.GotoXY(c, r++);
                Door.Write($"{SPACE}{UPPERHALFBLOCK}{UPPERHALFBLOCK}{UPPERHALFBLOCK}{SPACE}");
                break;
            case 7:
                Door.GotoXY(c, r++);
                Door.Write($"{SPACE}{UPPERHALFBLOCK}{UPPERHALFBLOCK}{FULLBLOCK}{SPACE}");
                Door.GotoXY(c, r++);
                Door.Write($"{SPACE}{SPACE}{SPACE}{FULLBLOCK}{SPACE}");
                Door.GotoXY(c, r++);
                Door.Write($"{SPACE}{SPACE}{SPACE}{UPPERHALFBLOCK}{SPACE}");
                break;
            case 8:
                Door.GotoXY(c, r++);
                Door.Write($"{SPACE}{FULLBLOCK}{UPPERHALFBLOCK}{FULLBLOCK}{SPACE}");
                Door.GotoXY(c, r++);
                Door.Write($"{SPACE}{FULLBLOCK}{UPPERHALFBLOCK}{FULLBLOCK}{SPACE}");
                Door.GotoXY(c, r++);
                Door.Write($"{SPACE}{UPPERHALFBLOCK}{UPPERHALFBLOCK}{UPPERHALFBLOCK}{SPACE}");
                break;
            case 9:
                Door.GotoXY(c, r++);
                Door.Write($"{SPACE}{FULLBLOCK}{UPPERHALFBLOCK}{FULLBLOCK}{SPACE}");
                Door.GotoXY(c, r++);
                Door.Write($"{SPACE}{UPPERHALFBLOCK}{UPPERHALFBLOCK}{FULLBLOCK}{SPACE}");
                Door.GotoXY(c, r++);
                Door.Write($"{SPACE}{UPPERHALFBLOCK}{UPPERHALFBLOCK}{UPPERHALFBLOCK}{SPACE}");
                break;
            // For 10, cell 0 holds the 1, cell 1 is a gap, and cells 2 to 4 form a 0 that is
            // closed at the top by an upper-half block and at the bottom by the upper-half row.
            case 10:
                Door.GotoXY(c, r++);
                Door.Write($"{FULLBLOCK}{SPACE}{FULLBLOCK}{UPPERHALFBLOCK}{FULLBLOCK}");
                Door.GotoXY(c, r++);
                Door.Write($"{FULLBLOCK}{SPACE}{FULLBLOCK}{SPACE}{FULLBLOCK}");
                Door.GotoXY(c, r++);
                Door.Write($"{UPPERHALFBLOCK}{SPACE}{UPPERHALFBLOCK}{UPPERHALFBLOCK}{UPPERHALFBLOCK}");
                break;
            // 11 puts one stroke in cell 0 and one in cell 4 with three blank cells between them.
            case 11:
                Door.GotoXY(c, r++);
                Door.Write($"{FULLBLOCK}{SPACE}{SPACE}{SPACE}{FULLBLOCK}");
                Door.GotoXY(c, r++);
                Door.Write($"{FULLBLOCK}{SPACE}{SPACE}{SPACE}{FULLBLOCK}");
                Door.GotoXY(c, r++);
                Door.Write($"{UPPERHALFBLOCK}{SPACE}{SPACE}{SPACE}{UPPERHALFBLOCK}");
                break;
            case 12:
                Door.GotoXY(c, r++);
                Door.Write($"{FULLBLOCK}{SPACE}{UPPERHALFBLOCK}{UPPERHALFBLOCK}{FULLBLOCK}");
                Door.GotoXY(c, r++);
                Door.Write($"{FULLBLOCK}{SPACE}{FULLBLOCK}{UPPERHALFBLOCK}{UPPERHALFBLOCK}");
                Door.GotoXY(c, r++);
                Door.Write($"{UPPERHALFBLOCK}{SPACE}{UPPERHALFBLOCK}{UPPERHALFBLOCK}{UPPERHALFBLOCK}");
                break;
            // Values outside 1 to 12 fall through here and leave the 5×3 area as it was.
            default:
                break;
        }
        // The cursor ends at the caller's chosen spot instead of just after the last cell of the
        // figure. Later writes without their own GotoXY then start from there.
        Door.GotoXY(parkX, parkY);
    }
    /// <summary>
    /// Blanks the 5×3 area used by DrawNumber by writing spaces. For the number to vanish into its
    /// surroundings, background must match what is around it. foreground makes no visible
    /// difference, since only spaces are written. The cursor then moves to parkX, parkY as in
    /// DrawNumber.
    /// </summary>
    public static void EraseNumber(int column, int row, int foreground, int background, int parkX, int parkY)
    {
        int c = column;
        int r = row;
        Door.TextColor(foreground);
        Door.TextBackground(background);
        Door.GotoXY(c, r++);
        Door.Write($"{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}");
        Door.GotoXY(c, r++);
        Door.Write($"{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}");
        Door.GotoXY(c, r++);
        Door.Write($"{SPACE}{SPACE}{SPACE}{SPACE}{SPACE}");
        // The cursor is left at the same kind of fixed position as DrawNumber leaves it, so the
        // two can be swapped without changing where later output begins.
        Door.GotoXY(parkX, parkY);
    }
    /// <summary>
    /// Animates one or two dice at their own positions and returns the final faces. With rollOne
    /// false the second die is drawn and rolled. With rollOne true its area is blanked, and Die2
    /// comes back as 0. For example, rollOne true might return Die1 = 4 and Die2 = 0. The whole
    /// call blocks for 800 ms of sleeping with two dice and 400 ms with one.
    /// </summary>
    public static TDiceRoll RollDice(short die1X, short die1Y, short die2X, short die2Y, int foreground, int background, bool shadow, bool rollOne)
    {
        // Both values start at 0 so that an unrolled second die shows up as 0 in the result rather
        // than a face value.
        TDiceRoll diceRoll = new TDiceRoll
        {
            Die1 = 0,
            Die2 = 0
        };
        // Starting faces are 1 on the first die and 6 on the second, so both dice are on screen
        // before any pause.
        DrawDie(1, die1X, die1Y, foreground, background, shadow);
        if (!rollOne)
        {
            DrawDie(6, die2X, die2Y, foreground, background, shadow);
        }
        else
        {
            // With rollOne, the second die is drawn black on black with shadow false. This blanks
            // both its face and any shadow left at that spot by an earlier two-dice roll.
            DrawDie(6, die2X, die2Y, Door.BLACK, Door.BLACK, false);
        }
        // The first round gives each die two frames in turn, die 1 then die 2. The values drawn
        // here are discarded and only make the dice appear to tumble.
        AnimateDie(die1X, die1Y, foreground, background, shadow, 2, 100);
        if (!rollOne)
        {
            AnimateDie(die2X, die2Y, foreground, background, shadow, 2, 100);
        }

        // The second round repeats the same alternation, but keeps what each AnimateDie returns.
        // That is the last face drawn, so the result always matches the screen.
        diceRoll.Die1 = AnimateDie(die1X, die1Y, foreground, background, shadow, 2, 100);
        if (!rollOne)
        {
            diceRoll.Die2 = AnimateDie(die2X, die2Y, foreground, background, shadow, 2, 100);
        }
        // The struct is returned by value, so changes the caller makes to it do not reach anything
        // stored here.
        return diceRoll;
    }
    /// <summary>
    /// Tests the lowest bit instead of using %, which keeps the test correct for negative values.
    /// For example, -3 &amp; 1 is 1, so -3 is odd, and -4 &amp; 1 is 0, so -4 is even, while -3 % 2
    /// would be -1.
    /// </summary>
    public static bool IsEven(long longValue)
    {
        return ((longValue & 1) == 0);
    }
    /// <summary>
    /// The int overload applies the same low-bit test without widening to long. An int argument
    /// binds here rather than to the long version.
    /// </summary>
    public static bool IsEven(int intValue)
    {
        return ((intValue & 1) == 0);
    }
}
