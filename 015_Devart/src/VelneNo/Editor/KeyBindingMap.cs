/*
 * Maps keyboard keys to editor commands using layered tables, one per numeric slot. Slot -1 serves
 * as a fallback whenever the current slot has no entry for a key. The constructor fills the tables
 * through Init, whose Build methods all pass through the BindKey helpers into Add, which stores
 * one FontOption per key and slot. A caller dispatches a key through TryGetKeyCode, passing its
 * current slot by reference. The matching binding runs its command and hands back the slot to use
 * for the next key, which is how two-key chords such as Ctrl+K followed by N work. Bindings can
 * also be removed per key and slot, cleared all at once, queried, or copied out as an array.
 */
using System.Collections;
using System.Windows.Forms;

namespace VelneNo.Editor
{
    /// <summary>
    /// The active slot is not stored here: it lives with whoever calls TryGetKeyCode, so this
    /// object holds only the tables.
    /// </summary>
    internal class KeyBindingMap : IKeyBindings
    {
        /// <summary>
        /// Maps a slot number to an inner Hashtable of Keys to FontOption, and each inner table is
        /// created on the first Add for its slot. As filled by Init, slot -1 holds bindings that
        /// apply from any slot, slot 0 holds the chord prefixes, and the other slots hold the keys
        /// that may follow a prefix.
        /// </summary>
        private Hashtable fmaps;
        /// <summary>
        /// Source of every command delegate bound in Init; built from the same ChartModel passed to
        /// the constructor.
        /// </summary>
        private EditorCommands fClassifier;
        /// <summary>
        /// Used here only to notify observers each time a key is dispatched.
        /// </summary>
        private ChartModel fActionManager;

        public KeyBindingMap(ChartModel aActionManager)
        {
            fActionManager = aActionManager;
            // Must be created before Init runs, because every Build method reads delegates from
            // it; fmaps likewise has to exist before Add indexes it.
            fClassifier = new EditorCommands(aActionManager);
            fmaps = new Hashtable();
            Init();
        }

        /// <summary>
        /// Looks the key up in the slot's own table first and falls back to slot -1, so a slot
        /// binding shadows a global one for the same key. Example: Ctrl+U in slot 1 finds
        /// CommandSlot08, while in slot 0 it misses and falls through to the slot -1 entry for
        /// CommandSlot03. Returns null when neither table exists or holds the key; with aSlot -1
        /// the same table is simply searched twice.
        /// </summary>
        private FontOption ProcessByAnyMaps(Keys aKey, int aSlot)
        {
            FontOption Result = null;
            Hashtable map = ((Hashtable) fmaps[aSlot]);
            if (map != null)
            {
                Result = (FontOption) map[aKey];
            }
            if (Result == null)
            {
                map = ((Hashtable) fmaps[-1]);
                if (map != null)
                {
                    Result = (FontOption) map[aKey];
                }
            }
            return Result;
        }

        /// <summary>
        /// Add overwrites, so the order of these calls matters only where two Build methods bind
        /// the same key in the same slot: the later one wins.
        /// </summary>
        private void Init()
        {
            BuildTextBox();
            BuildParagraphOperations();
            BuildOperations();
            BuildCaretMove();
            BuildSelection();
            BuildLineSelection();
            BuildScrolling();
            BuildBookmarks();
            BuildMisc();
            BuildMisc2();
        }

        /// <summary>
        /// These slot 1 bindings are reached after the Ctrl+K prefix set up in BuildScrolling. Each
        /// second key is bound both with and without Control, and the next slot of 0 returns the
        /// caller to the base state.
        /// </summary>
        private void BuildOperations()
        {
            BindKeyToAction((Keys.LButton | Keys.RButton | Keys.MButton | Keys.Space | Keys.Alt), fClassifier.CommandSlot55);
            BindKeyToAction((Keys.Space | Keys.Control), fClassifier.CommandSlot55);
            BindKeyToAction((Keys.Space | Keys.Shift | Keys.Control), fClassifier.CommandSlot59);
            BindKeyToAction((Keys.Space | Keys.Shift | Keys.Control), fClassifier.CommandSlot59);
            BindKeyToRange((Keys.L | Keys.Control), fClassifier.CommandSlot56, 1, 0);
            BindKeyToRange(Keys.L, fClassifier.CommandSlot56, 1, 0);
            BindKeyToRange((Keys.I | Keys.Control), fClassifier.CommandSlot57, 1, 0);
            BindKeyToRange(Keys.I, fClassifier.CommandSlot57, 1, 0);
            BindKeyToRange((Keys.X | Keys.Control), fClassifier.CommandSlot58, 1, 0);
            BindKeyToRange(Keys.X, fClassifier.CommandSlot58, 1, 0);
        }

        /// <summary>
        /// Every binding here goes to slot -1 with next slot 0, so each fires from any slot that
        /// does not shadow it and ends a pending chord. Back+Alt and Ctrl+Z share CommandSlot41,
        /// and their Shift variants share CommandSlot42.
        /// </summary>
        private void BuildTextBox()
        {
            BindKeyToAction(Keys.Delete, fClassifier.CommandSlot35);
            BindKeyToAction(Keys.Back, fClassifier.CommandSlot32);
            BindKeyToAction((Keys.Back | Keys.Shift), fClassifier.CommandSlot32);
            BindKeyToAction((Keys.Back | Keys.Control), fClassifier.CommandSlot33);
            BindKeyToAction((Keys.RButton | Keys.MButton | Keys.Back | Keys.Space | Keys.Control), fClassifier.CommandSlot34);
            BindKeyToAction(Keys.Return, fClassifier.CommandSlot36);
            BindKeyToAction((Keys.LButton | Keys.MButton | Keys.Back | Keys.Control), fClassifier.CommandSlot78);
            BindKeyToAction((Keys.LButton | Keys.MButton | Keys.Back | Keys.Shift | Keys.Control), fClassifier.CommandSlot79);
            BindKeyToAction((Keys.LButton | Keys.MButton | Keys.Back | Keys.Shift), fClassifier.CommandSlot36);
            BindKeyToAction(Keys.Escape, fClassifier.CommandSlot37);
            BindKeyToAction(Keys.Tab, fClassifier.CommandSlot38);
            BindKeyToAction((Keys.LButton | Keys.Back | Keys.Shift), fClassifier.CommandSlot39);
            BindKeyToAction((Keys.Back | Keys.Alt), fClassifier.CommandSlot41);
            BindKeyToAction((Keys.Back | Keys.Shift | Keys.Alt), fClassifier.CommandSlot42);
            BindKeyToAction((Keys.Z | Keys.Control), fClassifier.CommandSlot41);
            BindKeyToAction((Keys.Z | Keys.Shift | Keys.Control), fClassifier.CommandSlot42);
            BindKeyToAction(Keys.Insert, fClassifier.CommandSlot40);
        }

        private void BuildParagraphOperations()
        {
            BindKeyToAction((Keys.T | Keys.Control), fClassifier.CommandSlot62);
            BindKeyToAction((Keys.T | Keys.Shift | Keys.Control), fClassifier.CommandSlot63);
            BindKeyToAction((Keys.T | Keys.Shift | Keys.Alt), fClassifier.CommandSlot64);
        }

        /// <summary>
        /// Defines two prefixes in slot 0: Ctrl+K switches to slot 1 and Ctrl+B switches to slot 5.
        /// Their commands are null, so the prefix itself only changes the slot.
        /// </summary>
        private void BuildScrolling()
        {
            BindKeyToRange((Keys.K | Keys.Control), null, 0, 1);
            BindKeyToRange((Keys.B | Keys.Control), null, 0, 5);
            // Pressing Ctrl+K twice reaches this slot 1 binding, which runs CommandSlot24 and
            // returns to slot 0.
            BindKeyToRange((Keys.K | Keys.Control), fClassifier.CommandSlot24, 1, 0);
            BindKeyToRange((Keys.N | Keys.Control), fClassifier.CommandSlot25, 1, 0);
            BindKeyToRange((Keys.P | Keys.Control), fClassifier.CommandSlot26, 1, 0);
            BindKeyToRange(Keys.N, fClassifier.CommandSlot25, 1, 0);
            BindKeyToRange(Keys.P, fClassifier.CommandSlot26, 1, 0);
            BindKeyToRange(Keys.K, fClassifier.CommandSlot24, 1, 0);
            // Slot 5 repeats the N and P commands of slot 1 but has no K entry, so after Ctrl+B a
            // K press falls through to slot -1, where this map does not bind it either, and the
            // lookup fails.
            BindKeyToRange(Keys.N, fClassifier.CommandSlot25, 5, 0);
            BindKeyToRange((Keys.N | Keys.Control), fClassifier.CommandSlot25, 5, 0);
            BindKeyToRange(Keys.P, fClassifier.CommandSlot26, 5, 0);
            BindKeyToRange((Keys.P | Keys.Control), fClassifier.CommandSlot26, 5, 0);
            // The ten combinations here, and the digit keys D0 to D9 after them, pass the boxed
            // ints 0 to 9 as the argument to CommandGroup15 in slot 1. After Ctrl+K, either form
            // therefore selects the same index.
            BindKeyWithArgs((Keys.ShiftKey | Keys.Space | Keys.Control), fClassifier.CommandGroup15, 0, 1, 0);
            BindKeyWithArgs((Keys.LButton | Keys.ShiftKey | Keys.Space | Keys.Control), fClassifier.CommandGroup15, 1, 1, 0);
            BindKeyWithArgs((Keys.RButton | Keys.ShiftKey | Keys.Space | Keys.Control), fClassifier.CommandGroup15, 2, 1, 0);
            BindKeyWithArgs((Keys.LButton | Keys.RButton | Keys.ShiftKey | Keys.Space | Keys.Control), fClassifier.CommandGroup15, 3, 1, 0);
            BindKeyWithArgs((Keys.MButton | Keys.ShiftKey | Keys.Space | Keys.Control), fClassifier.CommandGroup15, 4, 1, 0);
            BindKeyWithArgs((Keys.LButton | Keys.MButton | Keys.ShiftKey | Keys.Space | Keys.Control), fClassifier.CommandGroup15, 5, 1, 0);
            BindKeyWithArgs((Keys.RButton | Keys.MButton | Keys.ShiftKey | Keys.Space | Keys.Control), fClassifier.CommandGroup15, 6, 1, 0);
            BindKeyWithArgs((Keys.LButton | Keys.RButton | Keys.MButton | Keys.ShiftKey | Keys.Space | Keys.Control), fClassifier.CommandGroup15, 7, 1, 0);
            BindKeyWithArgs((Keys.Back | Keys.ShiftKey | Keys.Space | Keys.Control), fClassifier.CommandGroup15, 8, 1, 0);
            BindKeyWithArgs((Keys.LButton | Keys.Back | Keys.ShiftKey | Keys.Space | Keys.Control), fClassifier.CommandGroup15, 9, 1, 0);
            BindKeyWithArgs(Keys.D0, fClassifier.CommandGroup15, 0, 1, 0);
            BindKeyWithArgs(Keys.D1, fClassifier.CommandGroup15, 1, 1, 0);
            BindKeyWithArgs(Keys.D2, fClassifier.CommandGroup15, 2, 1, 0);
            BindKeyWithArgs(Keys.D3, fClassifier.CommandGroup15, 3, 1, 0);
            BindKeyWithArgs(Keys.D4, fClassifier.CommandGroup15, 4, 1, 0);
            BindKeyWithArgs(Keys.D5, fClassifier.CommandGroup15, 5, 1, 0);
            BindKeyWithArgs(Keys.D6, fClassifier.CommandGroup15, 6, 1, 0);
            BindKeyWithArgs(Keys.D7, fClassifier.CommandGroup15, 7, 1, 0);
            BindKeyWithArgs(Keys.D8, fClassifier.CommandGroup15, 8, 1, 0);
            BindKeyWithArgs(Keys.D9, fClassifier.CommandGroup15, 9, 1, 0);
            // The same ten combinations are bound again at slot -1 to CommandGroup16. Because slot
            // tables shadow slot -1, ShiftKey|Space|Control runs CommandGroup15 with 0 right after
            // Ctrl+K, and CommandGroup16 with 0 from any other slot.
            BindKeyToCommand((Keys.ShiftKey | Keys.Space | Keys.Control), fClassifier.CommandGroup16, 0);
            BindKeyToCommand((Keys.LButton | Keys.ShiftKey | Keys.Space | Keys.Control), fClassifier.CommandGroup16, 1);
            BindKeyToCommand((Keys.RButton | Keys.ShiftKey | Keys.Space | Keys.Control), fClassifier.CommandGroup16, 2);
            BindKeyToCommand((Keys.LButton | Keys.RButton | Keys.ShiftKey | Keys.Space | Keys.Control), fClassifier.CommandGroup16, 3);
            BindKeyToCommand((Keys.MButton | Keys.ShiftKey | Keys.Space | Keys.Control), fClassifier.CommandGroup16, 4);
            BindKeyToCommand((Keys.LButton | Keys.MButton | Keys.ShiftKey | Keys.Space | Keys.Control), fClassifier.CommandGroup16, 5);
            BindKeyToCommand((Keys.RButton | Keys.MButton | Keys.ShiftKey | Keys.Space | Keys.Control), fClassifier.CommandGroup16, 6);
            BindKeyToCommand((Keys.LButton | Keys.RButton | Keys.MButton | Keys.ShiftKey | Keys.Space | Keys.Control), fClassifier.CommandGroup16, 7);
            BindKeyToCommand((Keys.Back | Keys.ShiftKey | Keys.Space | Keys.Control), fClassifier.CommandGroup16, 8);
            BindKeyToCommand((Keys.LButton | Keys.Back | Keys.ShiftKey | Keys.Space | Keys.Control), fClassifier.CommandGroup16, 9);
        }

        /// <summary>
        /// All bindings here are global in slot -1 and reset the caller to slot 0.
        /// </summary>
        private void BuildCaretMove()
        {
            BindKeyToAction(Keys.Up, fClassifier.CommandSlot11);
            BindKeyToAction(Keys.Down, fClassifier.CommandSlot12);
            BindKeyToAction(Keys.Left, fClassifier.CommandSlot09);
            BindKeyToAction(Keys.Right, fClassifier.CommandSlot10);
            BindKeyToAction(Keys.Prior, fClassifier.CommandSlot15);
            BindKeyToAction(Keys.Next, fClassifier.CommandSlot16);
            BindKeyToAction((Keys.LButton | Keys.Space | Keys.Control), fClassifier.CommandSlot17);
            BindKeyToAction((Keys.RButton | Keys.Space | Keys.Control), fClassifier.CommandSlot18);
            BindKeyToAction((Keys.MButton | Keys.Space | Keys.Control), fClassifier.CommandSlot21);
            BindKeyToAction((Keys.LButton | Keys.RButton | Keys.Space | Keys.Control), fClassifier.CommandSlot22);
            BindKeyToAction(Keys.Home, fClassifier.CommandSlot19);
            BindKeyToAction(Keys.End, fClassifier.CommandSlot20);
            BindKeyToAction((Keys.LButton | Keys.MButton | Keys.Space | Keys.Control), fClassifier.CommandSlot13);
            BindKeyToAction((Keys.LButton | Keys.RButton | Keys.MButton | Keys.Space | Keys.Control), fClassifier.CommandSlot14);
            BindKeyToAction((Keys.RButton | Keys.MButton | Keys.Space | Keys.Control), fClassifier.CommandSlot70);
            BindKeyToAction((Keys.Back | Keys.Space | Keys.Control), fClassifier.CommandSlot71);
            BindKeyToAction((Keys.OemCloseBrackets | Keys.Control), fClassifier.CommandSlot76);
            BindKeyToAction((Keys.OemCloseBrackets | Keys.Shift | Keys.Control), fClassifier.CommandSlot77);
        }

        /// <summary>
        /// Ctrl+M in slot 0 opens slot 3, where Ctrl+L, Ctrl+M and Ctrl+O each run a command and
        /// return to slot 0. Unlike slot 1, only the Control forms are bound here.
        /// </summary>
        private void BuildLineSelection()
        {
            BindKeyToRange((Keys.M | Keys.Control), null, 0, 3);
            BindKeyToRange((Keys.L | Keys.Control), fClassifier.CommandSlot28, 3, 0);
            BindKeyToRange((Keys.M | Keys.Control), fClassifier.CommandSlot29, 3, 0);
            BindKeyToRange((Keys.O | Keys.Control), fClassifier.CommandSlot30, 3, 0);
        }

        /// <summary>
        /// Ctrl+E in slot 0 opens slot 6, which is filled further down with C and U.
        /// </summary>
        private void BuildSelection()
        {
            BindKeyToRange((Keys.E | Keys.Control), null, 0, 6);
            // Each CommandGroup here receives SelectionType.Stream. The same groups are bound
            // again further down with Alt added and SelectionType.Block, so one handler serves
            // both selection shapes and only the argument differs.
            BindKeyToCommand((Keys.RButton | Keys.MButton | Keys.Space | Keys.Shift), fClassifier.CommandGroup03, SelectionType.Stream);
            BindKeyToCommand((Keys.Back | Keys.Space | Keys.Shift), fClassifier.CommandGroup04, SelectionType.Stream);
            BindKeyToCommand((Keys.LButton | Keys.MButton | Keys.Space | Keys.Shift), fClassifier.CommandGroup01, SelectionType.Stream);
            BindKeyToCommand((Keys.LButton | Keys.RButton | Keys.MButton | Keys.Space | Keys.Shift), fClassifier.CommandGroup02, SelectionType.Stream);
            BindKeyToCommand((Keys.LButton | Keys.Space | Keys.Shift), fClassifier.CommandGroup07, SelectionType.Stream);
            BindKeyToCommand((Keys.RButton | Keys.Space | Keys.Shift), fClassifier.CommandGroup08, SelectionType.Stream);
            BindKeyToCommand((Keys.LButton | Keys.Space | Keys.Shift | Keys.Control), fClassifier.CommandGroup09, SelectionType.Stream);
            BindKeyToCommand((Keys.RButton | Keys.Space | Keys.Shift | Keys.Control), fClassifier.CommandGroup10, SelectionType.Stream);
            BindKeyToCommand((Keys.MButton | Keys.Space | Keys.Shift | Keys.Control), fClassifier.CommandGroup13, SelectionType.Stream);
            BindKeyToCommand((Keys.LButton | Keys.RButton | Keys.Space | Keys.Shift | Keys.Control), fClassifier.CommandGroup14, SelectionType.Stream);
            BindKeyToCommand((Keys.MButton | Keys.Space | Keys.Shift), fClassifier.CommandGroup11, SelectionType.Stream);
            BindKeyToCommand((Keys.LButton | Keys.RButton | Keys.Space | Keys.Shift), fClassifier.CommandGroup12, SelectionType.Stream);
            BindKeyToCommand((Keys.LButton | Keys.MButton | Keys.Space | Keys.Shift | Keys.Control), fClassifier.CommandGroup05, SelectionType.Stream);
            BindKeyToCommand((Keys.LButton | Keys.RButton | Keys.MButton | Keys.Space | Keys.Shift | Keys.Control), fClassifier.CommandGroup06, SelectionType.Stream);
            BindKeyToAction((Keys.W | Keys.Control), fClassifier.CommandSlot80);
            BindKeyToAction((Keys.A | Keys.Control), fClassifier.CommandSlot23);
            BindKeyToAction((Keys.Q | Keys.Control), fClassifier.CommandSlot01);
            BindKeyToAction((Keys.Q | Keys.Shift | Keys.Control), fClassifier.CommandSlot02);
            // Ctrl+U is global here, but in slots 1 and 6 the bindings below shadow it with
            // CommandSlot08.
            BindKeyToAction((Keys.U | Keys.Control), fClassifier.CommandSlot03);
            BindKeyToAction((Keys.U | Keys.Shift | Keys.Control), fClassifier.CommandSlot04);
            BindKeyToAction((Keys.C | Keys.Shift | Keys.Control), fClassifier.CommandSlot05);
            // Slot 1 entries, reached after Ctrl+K.
            BindKeyToRange((Keys.OemPipe | Keys.Control), fClassifier.CommandSlot06, 1, 0);
            BindKeyToRange((Keys.C | Keys.Control), fClassifier.CommandSlot07, 1, 0);
            BindKeyToRange((Keys.U | Keys.Control), fClassifier.CommandSlot08, 1, 0);
            // Slot 6 entries, reached after Ctrl+E; C and U work with or without Control.
            BindKeyToRange(Keys.C, fClassifier.CommandSlot07, 6, 0);
            BindKeyToRange(Keys.C, fClassifier.CommandSlot07, 6, 0);
            BindKeyToRange((Keys.C | Keys.Control), fClassifier.CommandSlot07, 6, 0);
            BindKeyToRange(Keys.U, fClassifier.CommandSlot08, 6, 0);
            BindKeyToRange((Keys.U | Keys.Control), fClassifier.CommandSlot08, 6, 0);
            BindKeyToCommand((Keys.RButton | Keys.MButton | Keys.Space | Keys.Shift | Keys.Alt), fClassifier.CommandGroup03, SelectionType.Block);
            BindKeyToCommand((Keys.Back | Keys.Space | Keys.Shift | Keys.Alt), fClassifier.CommandGroup04, SelectionType.Block);
            BindKeyToCommand((Keys.LButton | Keys.MButton | Keys.Space | Keys.Shift | Keys.Alt), fClassifier.CommandGroup01, SelectionType.Block);
            BindKeyToCommand((Keys.LButton | Keys.RButton | Keys.MButton | Keys.Space | Keys.Shift | Keys.Alt), fClassifier.CommandGroup02, SelectionType.Block);
            BindKeyToCommand((Keys.LButton | Keys.Space | Keys.Shift | Keys.Alt), fClassifier.CommandGroup07, SelectionType.Block);
            BindKeyToCommand((Keys.RButton | Keys.Space | Keys.Shift | Keys.Alt), fClassifier.CommandGroup08, SelectionType.Block);
            BindKeyToCommand((Keys.MButton | Keys.Space | Keys.Shift | Keys.Control | Keys.Alt), fClassifier.CommandGroup13, SelectionType.Block);
            BindKeyToCommand((Keys.LButton | Keys.RButton | Keys.Space | Keys.Shift | Keys.Control | Keys.Alt), fClassifier.CommandGroup14, SelectionType.Block);
            BindKeyToCommand((Keys.MButton | Keys.Space | Keys.Shift | Keys.Alt), fClassifier.CommandGroup11, SelectionType.Block);
            BindKeyToCommand((Keys.LButton | Keys.RButton | Keys.Space | Keys.Shift | Keys.Alt), fClassifier.CommandGroup12, SelectionType.Block);
            BindKeyToCommand((Keys.LButton | Keys.MButton | Keys.Space | Keys.Shift | Keys.Control | Keys.Alt), fClassifier.CommandGroup05, SelectionType.Block);
            BindKeyToCommand((Keys.LButton | Keys.RButton | Keys.MButton | Keys.Space | Keys.Shift | Keys.Control | Keys.Alt), fClassifier.CommandGroup06, SelectionType.Block);
            BindKeyToCommand((Keys.LButton | Keys.Space | Keys.Shift | Keys.Control | Keys.Alt), fClassifier.CommandGroup09, SelectionType.Block);
            BindKeyToCommand((Keys.RButton | Keys.Space | Keys.Shift | Keys.Control | Keys.Alt), fClassifier.CommandGroup10, SelectionType.Block);
            // Ctrl+R opens slot 4, whose only entry is Ctrl+P for CommandSlot31. After Ctrl+R, any
            // other key can match only slot -1 bindings.
            BindKeyToRange((Keys.R | Keys.Control), null, 0, 4);
            BindKeyToRange((Keys.P | Keys.Control), fClassifier.CommandSlot31, 4, 0);
            // Ctrl+F and Ctrl+D in slot 1 shadow the global Ctrl+F bound in BuildBookmarks, so
            // Ctrl+K then Ctrl+F runs CommandSlot60 rather than CommandSlot43.
            BindKeyToRange((Keys.F | Keys.Control), fClassifier.CommandSlot60, 1, 0);
            BindKeyToRange((Keys.D | Keys.Control), fClassifier.CommandSlot61, 1, 0);
        }

        /// <summary>
        /// The four F3 forms differ only by Shift and Control, and each reaches its own command.
        /// </summary>
        private void BuildBookmarks()
        {
            BindKeyToAction((Keys.F | Keys.Control), fClassifier.CommandSlot43);
            BindKeyToAction(Keys.F3, fClassifier.CommandSlot44);
            BindKeyToAction((Keys.F3 | Keys.Control), fClassifier.CommandSlot46);
            BindKeyToAction((Keys.F3 | Keys.Shift), fClassifier.CommandSlot45);
            BindKeyToAction((Keys.F3 | Keys.Shift | Keys.Control), fClassifier.CommandSlot47);
            BindKeyToAction((Keys.H | Keys.Control), fClassifier.CommandSlot48);
            BindKeyToAction((Keys.G | Keys.Control), fClassifier.CommandSlot49);
            BindKeyToAction((Keys.I | Keys.Control), fClassifier.CommandSlot50);
            BindKeyToAction((Keys.I | Keys.Shift | Keys.Control), fClassifier.CommandSlot51);
            // Alt+F3 opens slot 2, where the bare letters H, C, R, B and W each run a command and
            // return to slot 0. Apart from C in slot 6, those bare letters are bound nowhere else
            // in this map.
            BindKeyToRange((Keys.F3 | Keys.Alt), null, 0, 2);
            BindKeyToRange(Keys.H, fClassifier.CommandSlot65, 2, 0);
            BindKeyToRange(Keys.C, fClassifier.CommandSlot66, 2, 0);
            BindKeyToRange(Keys.R, fClassifier.CommandSlot67, 2, 0);
            BindKeyToRange(Keys.B, fClassifier.CommandSlot68, 2, 0);
            BindKeyToRange(Keys.W, fClassifier.CommandSlot69, 2, 0);
        }

        /// <summary>
        /// Ctrl+C, Ctrl+X and Ctrl+V each also get a second global key combination bound to the
        /// same command. Ctrl+L here is global, but a preceding Ctrl+K or Ctrl+M sends it to
        /// CommandSlot56 or CommandSlot28 instead.
        /// </summary>
        private void BuildMisc()
        {
            BindKeyToAction((Keys.C | Keys.Control), fClassifier.CommandSlot53);
            BindKeyToAction((Keys.LButton | Keys.MButton | Keys.Back | Keys.Space | Keys.Control), fClassifier.CommandSlot53);
            BindKeyToAction((Keys.X | Keys.Control), fClassifier.CommandSlot52);
            BindKeyToAction((Keys.RButton | Keys.MButton | Keys.Back | Keys.Space | Keys.Shift), fClassifier.CommandSlot52);
            BindKeyToAction((Keys.V | Keys.Control), fClassifier.CommandSlot54);
            BindKeyToAction((Keys.LButton | Keys.MButton | Keys.Back | Keys.Space | Keys.Shift), fClassifier.CommandSlot54);
            BindKeyToAction((Keys.L | Keys.Control), fClassifier.CommandSlot81);
            BindKeyToAction((Keys.L | Keys.Shift | Keys.Control), fClassifier.CommandSlot82);
        }

        private void BuildMisc2()
        {
            BindKeyToAction((Keys.R | Keys.Shift | Keys.Control), fClassifier.CommandSlot83);
            BindKeyToAction((Keys.P | Keys.Shift | Keys.Control), fClassifier.CommandSlot84);
        }

        /// <summary>
        /// aMapSlot chooses the table and is also stored on the binding, while aSelectNextHandler
        /// becomes the slot that TryGetKeyCode hands back after the binding runs. A binding with
        /// both aCmd and aCat null is how a chord prefix is made.
        /// </summary>
        public void Add(Keys aKey, VoidAction aCmd, ObjectAction aCat, object aCatEx, int aMapSlot, int aSelectNextHandler)
        {
            // The Hashtable indexer yields null for a slot never used, which triggers lazy
            // creation of its table.
            Hashtable map = ((Hashtable) fmaps[aMapSlot]);
            if (map == null)
            {
                map = new Hashtable();
                fmaps.Add(aMapSlot, map);
            }
            // Replaces any earlier binding for the same key in this slot; other slots are
            // untouched.
            map[aKey] = new FontOption(aKey, aCmd, aCat, aCatEx, aMapSlot, aSelectNextHandler);
        }

        /// <summary>
        /// Binds an argument-taking command into a given slot; callers here pass ints, which are
        /// boxed into aCatEx.
        /// </summary>
        public void BindKeyWithArgs(Keys aKey, ObjectAction aCat, object aCatEx, int aMapSlot, int aSelectNextHandler)
        {
            Add(aKey, null, aCat, aCatEx, aMapSlot, aSelectNextHandler);
        }

        /// <summary>
        /// Binds a parameterless command into a given slot. With a null command this creates a
        /// chord prefix: the key does nothing itself but moves the caller to aSelectNextHandler.
        /// </summary>
        public void BindKeyToRange(Keys aKey, VoidAction aCmd, int aMapSlot, int aSelectNextHandler)
        {
            Add(aKey, aCmd, null, null, aMapSlot, aSelectNextHandler);
        }

        /// <summary>
        /// Global binding: slot -1 with next slot 0. It works from any slot that does not shadow
        /// the key and ends a pending chord when it runs.
        /// </summary>
        public void BindKeyToCommand(Keys aKey, ObjectAction aCat, object aCatEx)
        {
            Add(aKey, null, aCat, aCatEx, -1, 0);
        }

        /// <summary>
        /// Same as BindKeyToCommand, but for a parameterless command.
        /// </summary>
        public void BindKeyToAction(Keys aKey, VoidAction aCmd)
        {
            Add(aKey, aCmd, null, null, -1, 0);
        }

        /// <summary>
        /// Writes the binding into slot 0 with next slot 0 through Add. This replaces any slot 0
        /// entry for that key, for example one of the chord prefixes set up by Init.
        /// </summary>
        public void UnbindKeyAction(Keys aKey, VoidAction aCmd)
        {
            Add(aKey, aCmd, null, null, 0, 0);
        }

        /// <summary>
        /// Same as UnbindKeyAction, but for an argument-taking command.
        /// </summary>
        public void UnbindKeyCommand(Keys aKey, ObjectAction aCat, object aCatEx)
        {
            Add(aKey, null, aCat, aCatEx, 0, 0);
        }

        /// <summary>
        /// Removes the key from the given slot's table only, so a slot -1 binding for the same key
        /// still answers lookups from that slot. Does nothing when the slot has no table, and
        /// Hashtable.Remove ignores an absent key.
        /// </summary>
        public void IsKeyBound(Keys aKey, int aMapSlot)
        {
            Hashtable map = ((Hashtable) fmaps[aMapSlot]);
            if (map != null)
            {
                map.Remove(aKey);
            }
        }

        /// <summary>
        /// Routes the interface member to the removal above.
        /// </summary>
        void IKeyBindings.SetKeyRepeat(Keys aKey, int aMapSlot)
        {
            IsKeyBound(aKey, aMapSlot);
        }

        /// <summary>
        /// Removes only the global binding; slot-specific bindings for the key stay.
        /// </summary>
        public void ResetKey(Keys aKey)
        {
            IsKeyBound(aKey, -1);
        }

        /// <summary>
        /// Drops every slot table, including the prefixes in slot 0. Lookups then return null until
        /// Add recreates tables on demand.
        /// </summary>
        public void Clear()
        {
            fmaps.Clear();
        }

        void IKeyBindings.ResetAllKeys()
        {
            Clear();
        }

        /// <summary>
        /// True when the key resolves in the slot or through the slot -1 fallback. Nothing runs and
        /// no observer is notified.
        /// </summary>
        public bool Has(Keys aKey, int aMapSlot)
        {
            return (ProcessByAnyMaps(aKey, aMapSlot) != null);
        }

        bool IKeyBindings.IsKeyBound(Keys aKey, int aMapSlot)
        {
            return Has(aKey, aMapSlot);
        }

        /// <summary>
        /// Resolves the key like Has, then dispatches it. aMapSlot is in-out: on success it becomes
        /// the binding's next slot, and on failure it is left as it was, so the caller stays inside
        /// an open chord. Example: starting from 0, Ctrl+K finds the slot 0 prefix, runs nothing
        /// and sets aMapSlot to 1; then N finds the slot 1 binding, runs CommandSlot25 and sets
        /// aMapSlot back to 0.
        /// </summary>
        public bool TryGetKeyCode(Keys aKey, ref int aMapSlot)
        {
            FontOption key = ProcessByAnyMaps(aKey, aMapSlot);
            if (key != null)
            {
                // Observers receive a new FontOption built from the binding's fields rather than
                // the stored entry, and they are notified before the command runs.
                if (fActionManager.HasObservers())
                {
                    fActionManager.NotifyObservers(new FontOption(key.fKey, key.fCmd, key.fCategory, key.fCatEx, key.fMapSlot, key.fNextHandler));
                }
                // The parameterless command takes precedence, and the argument-taking one runs
                // only when fCmd is null. A prefix with both null runs nothing but still counts as
                // handled.
                if (key.fCmd != null)
                {
                    key.fCmd();
                }
                else if (key.fCategory != null)
                {
                    key.fCategory(key.fCatEx);
                }
                // Assigned after the command returns, so an exception thrown by the command leaves
                // the caller's slot unchanged.
                aMapSlot = key.fNextHandler;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Exposes the same EditorCommands instance whose delegates are bound here.
        /// </summary>
        public EditorCommands Commands => fClassifier;

        EditorCommands IKeyBindings.KeyMap()
        {
            return Commands;
        }

        /// <summary>
        /// Builds a snapshot in two passes: the first sizes the array from every slot table, and
        /// the second fills it with new FontOption objects made from each binding's fields. The
        /// order follows Hashtable enumeration and is unspecified, and an empty map yields an empty
        /// array.
        /// </summary>
        public FontOption[] fKeyHandlers
        {
            get
            {
                int N = 0;
                foreach (Hashtable t in fmaps.Values)
                {
                    N += t.Values.Count;
                }
                FontOption[] arr = new FontOption[N];
                int i = 0;
                foreach (Hashtable map in fmaps.Values)
                {
                    foreach (FontOption handler in map.Values)
                    {
                        arr[i] = new FontOption(handler.fKey, handler.fCmd, handler.fCategory, handler.fCatEx, handler.fMapSlot,
                            handler.fNextHandler);
                        i++;
                    }
                }
                return arr;
            }
        }

        /// <summary>
        /// Values start at 1, so the default value 0 matches none of the named members.
        /// </summary>
        private enum ShortcutGroup
        {
            Editing = 1,
            Navigation = 2,
            Search = 3,
            Selection = 4,
            Files = 5,
            Panels = 6
        }
    }
}
