/*
 * Turns console-style command text such as "1 thru 5 - 3 @ 50 *" into DMX slot levels on universes
 * held by DmxUniverseManager. KeyPressed builds the text one key at a time in a string passed by
 * ref, and on finishing keys ("*", "FF", "1/2", "Out") hands it to ProcessCommand. ProcessCommand
 * gets the channel set from getSelectedChannels and a percentage from getLevel, then LevelChange
 * scales the percent to a 0–255 byte and writes each slot. CanKeyBePressed checks a key against
 * the current text, and FaderMoved applies a fader level to the current selection without needing
 * "@".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace QuataNex.Common.Protocols.E111
{
    public class Dmx_Command_Line
    {
        /// <summary>
        /// Any parse failure, including a null value, whose ToString call throws inside the try,
        /// yields false rather than an exception.
        /// </summary>
        private static bool isInt(object value)
        {
            try
            {
                int.Parse(value.ToString());
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Builds an inclusive comma list in ascending order whatever the argument order, e.g. (5,
        /// 3) gives "3,4,5" and (4, 4) gives "4".
        /// </summary>
        private static string GetThurValues(int x, int y)
        {
            int min = 0, max = 0;
            if (x < y)
            {
                min = x;
                max = y;
            }
            else
            {
                max = x;
                min = y;
            }

            int curInt = min;
            string ChArray = "";
            while (curInt != (max + 1))
            {
                ChArray += curInt + ",";
                curInt += 1;
            }
            // Removes the comma left after the last number.
            return ChArray.Trim().TrimEnd(',').Trim();
        }

        /// <summary>
        /// Works in two stages: it first rewrites the selection part (before "@") into a normalised
        /// form like "+ (1,2,3) - (5)", then reads that form into a set of channel numbers.
        /// Channels are not range-checked here, so values above 512 only fail later in SetDmx.
        /// </summary>
        public static int[] getSelectedChannels(string cmd)
        {
            if (String.IsNullOrWhiteSpace(cmd))
                return new int[] { };

            cmd = cmd.ToLower();
            // A leading number gets an explicit "+" so every selection item has an operator, and a
            // trailing "*" is dropped, e.g. "1 thru 3 *" becomes "+ 1 thru 3".
            if (isInt(cmd.Split(' ')[0]))
            {
                cmd = "+ " + cmd.TrimEnd('*').Trim();
            }

            string[] tmp2 = cmd.Split('@')[0].Trim().Split(' ');
            string tmp3 = "";

            // "all" anywhere in the command seeds the selection with channels 1 to 512; later "+"
            // or "-" items are appended to this, e.g. "all - 5 @ 50" gives "+ (1,...,512) - (5)".
            if (cmd.Contains("all"))
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("+ (");
                for (int i = 1; i < 513; i++)
                {
                    sb.Append(String.Format("{0},", i));
                }
                tmp3 = sb.ToString().Trim(',') + ")";
            }

            // A single token only occurs without a leading number, e.g. "all"; any other lone
            // token is wrapped as one added item.
            if (tmp2.Length == 1)
            {
                if (tmp2[0] != "all")
                    tmp3 = "+ (" + tmp2[0] + ")";
            }
            else if (tmp2.Length > 1)
            {
                // Number tokens are skipped; each operator or "thru" writes its item by looking at
                // neighbouring tokens, and any index or parse error in a step is swallowed so that
                // token adds nothing.
                for (int tmp3loc = 0; tmp3loc != tmp2.Length; tmp3loc++)
                {
                    if (!isInt(tmp2[tmp3loc]))
                    {
                        try
                        {
                            switch (tmp2[tmp3loc])
                            {
                                case "thru":
                                    // The operator two places back decides whether the range is
                                    // added or removed, e.g. "+ 1 thru 3" appends "+ (1,2,3)".
                                    tmp3 = String.Format("{2} {0} ({1})", tmp2[tmp3loc - 2], GetThurValues(int.Parse(tmp2[tmp3loc - 1]), int.Parse(tmp2[tmp3loc + 1])), tmp3).Trim();
                                    break;

                                case "+":
                                    try
                                    {
                                        // When the operand starts a range, the later "thru" token
                                        // writes the whole item, so the operator adds nothing
                                        // itself.
                                        if (tmp2[tmp3loc + 2] == "thru")
                                            continue;
                                        else
                                            tmp3 = String.Format("{0} + ({1})", tmp3, tmp2[tmp3loc + 1]).Trim();
                                    }
                                    catch (Exception)
                                    {
                                        // An operand near the end of the tokens makes the
                                        // look-ahead throw, and the item is then written as a
                                        // single value.
                                        tmp3 = String.Format("{0} + ({1})", tmp3, tmp2[tmp3loc + 1]).Trim();
                                    }
                                    break;

                                case "-":
                                    try
                                    {
                                        if (tmp2[tmp3loc + 2] == "thru")
                                            continue;
                                        else
                                            tmp3 = String.Format("{0} - ({1})", tmp3, tmp2[tmp3loc + 1]).Trim();
                                    }
                                    catch (Exception)
                                    {
                                        tmp3 = String.Format("{0} - ({1})", tmp3, tmp2[tmp3loc + 1]).Trim();
                                    }
                                    break;
                            }
                        }
                        catch
                        {
                        }
                    }
                }
            }

            // The dictionary acts as a set: items apply left to right, so "-" removes only
            // channels added before it, and repeated channels appear once. Non-numeric items make
            // int.Parse throw out of this method.
            String[] patchItems = tmp3.Split(' ');
            int patchLoc = 0;
            Dictionary<int, int> selection = new Dictionary<int, int>();
            while (patchLoc != patchItems.Length)
            {
                switch (patchItems[patchLoc])
                {
                    case "+":
                        foreach (var itm in patchItems[patchLoc + 1].Trim('(').Trim(')').Split(','))
                        {
                            selection[int.Parse(itm)] = 0;
                        }

                        break;

                    case "-":
                        foreach (var itm in patchItems[patchLoc + 1].Trim('(').Trim(')').Split(','))
                        {
                            if (selection.ContainsKey(int.Parse(itm)))
                                selection.Remove(int.Parse(itm));
                        }
                        break;

                    default:
                        break;
                }
                patchLoc += 1;
            }
            // Copies the set's keys into the result array.
            int[] Channels = new int[selection.Count];
            int count = 0;
            foreach (KeyValuePair<int, int> item in selection)
            {
                Channels[count] = item.Key;
                count += 1;
            }

            return Channels;
        }

        /// <summary>
        /// Reads the raw 0–255 byte of one slot; GetUniverse creates the universe if it does not
        /// exist, and GetDmx throws for slots above 512.
        /// </summary>
        public static byte? getLevelFromManager(ushort slot, ushort Universe = 1)
        {
            return DmxUniverseManager.GetUniverse(Universe).GetDmx(slot);
        }

        /// <summary>
        /// Returns a percentage (0–100) or null. With "@" the level is read from the text; without
        /// it the level is the highest current slot value among the selected channels.
        /// </summary>
        public static byte? getLevel(string cmd, ushort Universe = 1)
        {
            cmd = cmd.ToLower();
            string[] cmds = cmd.Split(' ');
            string valCmd = "";
            if (cmd.Contains("@"))
            {
                // indx ends at the last standalone "@" token; a token like "@patch" does not
                // match, so such text returns null.
                int indx = 0;
                int indx2 = 0;
                foreach (string v in cmds)
                {
                    if (v == "@")
                        indx = indx2;
                    indx2 += 1;
                }
                if (indx == 0)
                    return null;
                else
                {
                    try
                    {
                        valCmd = cmds[indx + 1];
                        // Numbers above 100 fall through to the final null, and above 255
                        // byte.Parse throws and the catch returns null; a missing token after "@"
                        // is also caught.
                        if (isInt(valCmd))
                        {
                            byte bv = byte.Parse(valCmd);
                            if (bv <= 100)
                                return bv;
                        }
                        else
                        {
                            // The text has been lowercased, so "Full", "Half" and "Out" from
                            // KeyPressed match here.
                            if (valCmd == "full")
                                return 100;
                            else if (valCmd == "half")
                                return 50;
                            else if (valCmd == "out")
                                return 0;
                        }
                    }
                    catch { return null; }
                }
            }
            else
            {
                var VALs = getSelectedChannels(cmd);
                if (VALs.Length == 0)
                    return null;
                byte? tmp = 0;
                foreach (var val in VALs)
                {
                    var x = getLevelFromManager((ushort)val, Universe);
                    if (x > tmp)
                        tmp = x;
                }
                // Converts the byte to a truncated percent, e.g. 128 gives 50.19, stored as 50.
                return (byte)((double)tmp / 255 * 100);
            }
            return null;
        }

        /// <summary>
        /// level is a percentage; a null selection writes nothing.
        /// </summary>
        static void LevelChange(double level, ushort Universe, int[] SelectedValues = null)
        {
            // Truncates, e.g. 50% gives 127.5, stored as 127, and 100% gives 255.
            byte slotValue = (byte)(level / 100d * 255d);
            if (!(SelectedValues == null))
            {
                var selectedUniverse = DmxUniverseManager.GetUniverse(Universe);
                // Holding the universe lock across the whole loop means Push, which copies the
                // buffer under the same lock, sees either none or all of these slot changes;
                // SetDmx takes the same lock again, which Monitor allows on the same thread.
                lock (selectedUniverse.SycnLock)
                {
                    foreach (var n in SelectedValues)
                    {
                        ushort slot = (ushort)n;
                        selectedUniverse.SetDmx(slot, slotValue);
                    }
                }
            }
        }

        /// <summary>
        /// Returns false only when parsing or writing throws; text without " @ " still parses the
        /// selection but changes no levels. getLevel runs without the Universe argument, which
        /// matters only in its no-"@" branch, never reached here.
        /// </summary>
        public static bool ProcessCommand(String cmd, ushort Universe = 1, string Mode = "")
        {
            if (String.IsNullOrWhiteSpace(cmd))
                return true;
            // This is the text KeyPressed writes for an unknown key, so it is treated as nothing
            // to do.
            if (cmd == "Something unexpected happened")
                return true;

            try
            {
                var selectedValues = getSelectedChannels(cmd);
                if (cmd.Contains(" @ "))
                {
                    int? value = getLevel(cmd);
                    if (value != null)
                    {
                        LevelChange((int)value, Universe, selectedValues);
                    }
                }
                return true;
            }
            catch (Exception) { return false; }
        }

        /// <summary>
        /// For a finished command the token before "*" is returned with " *", e.g. "1 @ 50 *" gives
        /// "50 *"; null gives "" and an empty string gives its single empty token.
        /// </summary>
        public static string getLastValue(string cmd)
        {
            var cmds = cmd?.Split(' ') ?? new string[0];
            if (cmds.Length == 0)
                return "";
            if (cmd.Contains("*"))
                return cmds[cmds.Length - 2] + " *";
            return cmds.Last();
        }

        /// <summary>
        /// Edits Cmd in place. Digit keys extend or start the text, and other keys act differently
        /// depending on whether the last token holds "*", meaning the previous command was
        /// finished.
        /// </summary>
        public static void KeyPressed(string key, ref string Cmd, ushort Universe = 1)
        {
            if (key == null)
                throw new ArgumentNullException();

            string lastcmd = getLastValue(Cmd);
            var cmds = Cmd.Split(' ');
            if (isInt(key))
            {
                if ((!string.IsNullOrEmpty(Cmd)) & (cmds.Length != 0))
                {
                    // Consecutive digits join into one number, e.g. "1" then "2" gives "12".
                    if (isInt(lastcmd))
                    {
                        Cmd = Cmd.Trim();
                        Cmd += key;
                    }
                    else if (lastcmd.Contains("*"))
                    {
                        // A digit after a finished command starts a new command.
                        Cmd = key;
                    }
                    else
                    {
                        Cmd += " " + key;
                    }
                }
                else
                {
                    Cmd = key;
                }
            }
            else
            {
                if (lastcmd.Contains("*"))
                {
                    switch (key)
                    {
                        case "@":
                            // Strips the old level two characters at a time until no "@" remains,
                            // leaving the selection, e.g. "1 @ 50" becomes "1 @ ", then "1 ", then
                            // "1" after the trim.
                            Cmd = Cmd.Trim().TrimEnd('*').Trim();
                            while (Cmd.Contains("@"))
                                Cmd = Cmd.Remove(Cmd.Length - 2);
                            Cmd = Cmd.Trim();
                            Cmd += " @";
                            break;

                        case "+":
                            Cmd = Cmd.Trim().TrimEnd('*').Trim();
                            while (Cmd.Contains("@"))
                                Cmd = Cmd.Remove(Cmd.Length - 2);
                            Cmd = Cmd.Trim();
                            Cmd += " +";
                            break;

                        case "-":
                            Cmd = Cmd.Trim().TrimEnd('*').Trim();
                            while (Cmd.Contains("@"))
                                Cmd = Cmd.Remove(Cmd.Length - 2);
                            Cmd = Cmd.Trim();
                            Cmd += " -";
                            break;

                        case "1/2":
                            // Keeps the selection before "@", dropping the old level and
                            // trailing "*" before adding the new level.
                            Cmd = Cmd.Split('@')[0].Trim() + " @";
                            Cmd += " Half *";
                            ProcessCommand(Cmd, Universe);
                            break;

                        case "Out":
                            Cmd = Cmd.Split('@')[0].Trim() + " @";
                            Cmd += " Out *";
                            ProcessCommand(Cmd, Universe);
                            break;

                        case "Patch":
                            Cmd = Cmd.Trim().TrimEnd('*').Trim();
                            while (Cmd.Contains("@"))
                                Cmd = Cmd.Remove(Cmd.Length - 2);
                            Cmd = Cmd.Trim();
                            // With no space after "@", the text never holds " @ ", so
                            // ProcessCommand sets no levels for it.
                            Cmd += " @Patch";
                            break;

                        // Steps a single-channel selection up by one, wrapping 512 to 1, and moves
                        // the level with it.
                        case "Next":
                            {
                                var VLS = getSelectedChannels(Cmd);
                                if (VLS.Length == 1)
                                {
                                    int value = VLS.First() + 1;
                                    // Without "@" this reads the channel's current level, so it is
                                    // null only when an "@" level cannot be read.
                                    int? lvl = getLevel(Cmd, Universe);
                                    if (value > 512)
                                        value = 1;
                                    if (lvl == null)
                                    {
                                        Cmd = value.ToString() + " *";
                                    }
                                    else
                                    {
                                        // The old channel goes to 0 before the same level is
                                        // applied to the next, e.g. "5 @ 50 *" zeroes channel 5
                                        // and sets channel 6 to 127.
                                        LevelChange(0, Universe, VLS);
                                        Cmd = string.Format("{0} @ {1} *", value, lvl);
                                        ProcessCommand(Cmd, Universe);
                                    }
                                }
                            }
                            break;

                        case "Last":
                            {
                                var VLS = getSelectedChannels(Cmd);
                                if (VLS.Length == 1)
                                {
                                    // Mirror of "Next", wrapping 1 to 512; here ProcessCommand
                                    // runs in both branches, and "value *" alone changes no level.
                                    int value = VLS.First() - 1;
                                    if (value < 1)
                                        value = 512;
                                    int? lvl = getLevel(Cmd, Universe);
                                    if (lvl == null)
                                    {
                                        Cmd = string.Format("{0} *", value);
                                    }
                                    else
                                    {
                                        LevelChange(0, Universe, VLS);
                                        Cmd = string.Format("{0} @ {1} *", value, lvl);
                                    }
                                    ProcessCommand(Cmd, Universe);
                                }
                            }
                            break;

                        case "*":
                            break;

                        case "FF":
                            Cmd = Cmd.Split('@')[0].Trim() + " @ Full *";
                            ProcessCommand(Cmd, Universe);
                            break;

                        // Any other key after a finished command, e.g. "Thru" or "Clr", clears the
                        // text.
                        default:
                            Cmd = "";
                            break;
                    }
                }
                else
                {
                    // The command is still being built, so most keys append a token; "*", "FF",
                    // "1/2" and "Out" also execute it.
                    switch (key)
                    {
                        case "*":
                            Cmd += " *";
                            ProcessCommand(Cmd, Universe);
                            break;

                        case "Patch":
                            if (!Cmd.Contains("@Patch"))
                                Cmd += " @Patch";
                            break;

                        // "@" on empty text selects every channel, which getSelectedChannels reads
                        // as "all".
                        case "@":
                            if (string.IsNullOrEmpty(Cmd))
                                Cmd = "All @";
                            else
                                Cmd += " @";
                            break;

                        case "Thru":
                            // The comparison is case-sensitive against the "Thru" this method
                            // writes, so the token is added once.
                            if (getLastValue(Cmd) != "Thru")
                                Cmd += " Thru";
                            break;

                        case "+":
                            // Trailing operators are removed first, so pressing "-" after "+"
                            // replaces the operator instead of stacking them.
                            Cmd = Cmd.TrimEnd('-', '+').Trim();
                            Cmd += " +";
                            break;

                        case "-":
                            Cmd = Cmd.TrimEnd('+', '-').Trim();
                            Cmd += " -";
                            break;

                        case "/":
                            Cmd += " /";
                            break;

                        case "FF":
                            Cmd += " Full *";
                            ProcessCommand(Cmd, Universe);
                            break;

                        case "Clr":
                            // Removes the last token, e.g. "1 thru 5" becomes "1 thru".
                            string lstval = getLastValue(Cmd);
                            if ((lstval).Length > 0)
                                Cmd = Cmd.Remove(Cmd.Length - lstval.Length).Trim();
                            break;

                        case "Next":
                            break;

                        case "Last":
                            break;

                        case "1/2":
                            Cmd += " Half *";
                            ProcessCommand(Cmd, Universe);
                            break;

                        case "Out":
                            Cmd += " Out *";
                            ProcessCommand(Cmd, Universe);
                            break;

                        // ProcessCommand recognises this text and does nothing for it.
                        default:
                            Cmd = "Something unexpected happened";
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Decides whether a key is usable for the current text; cmd is the full text and
        /// LastCommand is checked as a single token.
        /// </summary>
        public static bool CanKeyBePressed(string keyLabel, string cmd = "", string LastCommand = "")
        {
            if (keyLabel == null)
                return false;

            switch (keyLabel.ToString())
            {
                case "0":
                case "1":
                case "2":
                case "3":
                case "4":
                case "5":
                case "6":
                case "7":
                case "8":
                case "9":
                    return true;

                case "Next":
                case "Last":
                    {
                        // Next and Last need a finished command selecting exactly one channel,
                        // matching the check in KeyPressed.
                        if (cmd.Contains("*"))
                        {
                            if (getSelectedChannels(cmd).Length == 1)
                                return true;
                        }
                        return false;
                    }
                case "@":
                    // "@" is allowed with nothing before it, after a number, or after a finished
                    // command.
                    if (string.IsNullOrWhiteSpace(LastCommand) || isInt(LastCommand) || cmd.Contains("*"))
                        return true;
                    return false;

                case "1/2":
                case "Out":
                case "FF":
                    // Level keys need an "@" already in the text.
                    if (cmd.Contains("@"))
                        return true;
                    return false;

                case "Clr":
                case "*":
                    if (string.IsNullOrWhiteSpace(cmd))
                        return false;
                    return true;

                case "Thru":
                    if (isInt(LastCommand))
                        return true;
                    return false;

                case "+":
                case "-":
                    if (isInt(LastCommand) || LastCommand == "+" || LastCommand == "-")
                        return true;
                    return false;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Applies Level as a percentage to the selection in Cmd, ignoring any "@" level in the
        /// text; empty or null text selects nothing.
        /// </summary>
        public static void FaderMoved(string Cmd, double Level, ushort Universe = 1)
        {
            var values = getSelectedChannels(Cmd);
            LevelChange(Level, Universe, values);
        }
    }
}
