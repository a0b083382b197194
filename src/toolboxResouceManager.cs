/*
 * Chooses the program's display language and loads its translation strings. InitResource runs
 * InitLang, which reads a "Use English language" setting and, unless it equals 1, maps the current
 * culture's three-letter language code to a language folder name and a culture name. It sets the
 * calling thread's culture to that culture, then looks for lang\<language>\trans.xml beside the
 * host executable, falling back to the english folder, and builds an ApiStringTranslation from it.
 * ApiStringTranslator returns that object or builds one from the stored path, and CurrentLang
 * returns the chosen language name.
 */
using System;
using System.Globalization;
using System.Diagnostics;
using System.Threading;
using System.IO;


namespace sldtoolboxdata
{
    //;    Czech (cs-CZ)
    //;    English (en-US)
    //;    Chinese-simplified (zh-CN)
    //;    Chinese-traditional (zh-TW)
    //;    French (fr-FR)
    //;    German (de-DE)
    //;    Italian (it-IT)
    //;    Japanese (ja-JP)
    //;    Korean (ko-KR)
    //;    Polish (pl-PL)
    //;    Portuguese-brazilian (pt-BR)
    //;    Spanish (es-ES)
    //;    Russian (ru-RU)



    public class toolboxResouceManager
    {
        /// <summary>
        /// Full path chosen by InitLang; the ApiStringTranslator getter reuses it.
        /// </summary>
        string _trans_xml_filename;
        ApiStringTranslation _string_translator;
        /// <summary>
        /// Lower-case language name that also serves as the folder name under lang; it stays null
        /// until InitResource runs.
        /// </summary>
        string _current_lang;

        public bool InitResource()
        {
            if (!InitLang())
                return false;

            return true;
        }

        public string getResourceString()
        {
            string tester = "test";
            return tester;

        }

        private bool InitLang()
        {
            // English is the default, kept whenever no case below matches.
            string ci = "en-US";

            _current_lang = "english";

            TbReg reg = new TbReg("General");

            int val = 0;
            // A value of 1 forces English; any other value lets the current culture decide.
            reg.GetIntValue("Use English language", ref val);
            if (val != 1)
            {
                // Holds codes such as "jpn" or "fra", so every regional variant of a language
                // shares one case; for example fr-CA maps to fr-FR.
                var twocharlanguagename = CultureInfo.CurrentCulture.ThreeLetterISOLanguageName;
                switch (twocharlanguagename)
                {
                    case "jpn":
                        {
                            _current_lang = "japanese";
                            ci = "ja-JP";
                            break;
                        }
                    case "fra":
                        {
                            _current_lang = "french";
                            ci = "fr-FR";
                            break;
                        }

                    case "pol":
                        {
                            _current_lang = "polish";
                            ci = "pl-PL";
                            break;
                        }

                    case "ces":
                        {
                            _current_lang = "czech";
                            ci = "cs-CZ";
                            break;
                        }

                    case "deu":
                        {
                            _current_lang = "german";
                            ci = "de-DE";
                            break;
                        }

                    case "spa":
                        {
                            _current_lang = "spanish";
                            ci = "es-ES";
                            break;
                        }

                    case "ita":
                        {
                            _current_lang = "italian";
                            ci = "it-IT";
                            break;
                        }
                    case "rus":
                        {
                            _current_lang = "russian";
                            ci = "ru-RU";
                            break;
                        }
                    // Both Chinese scripts share "zho", so the Windows three-letter name tells
                    // them apart; values other than CHS and CHT keep the English defaults.
                    case "zho":
                        {
                            var threecharlanguagename = CultureInfo.CurrentCulture.ThreeLetterWindowsLanguageName;
                            switch (threecharlanguagename)
                            {
                                case "CHS":
                                    {
                                        _current_lang = "chinese-simplified";
                                        ci = "zh-CN";
                                        break;
                                    }
                                case "CHT":
                                    {
                                        // Traditional Chinese uses the folder name "chinese", not
                                        // "chinese-traditional".
                                        _current_lang = "chinese";
                                        ci = "zh-TW";
                                        break;
                                    }
                            }
                            break;
                        }
                    case "kor":
                        {
                            _current_lang = "korean";
                            ci = "ko-KR";
                            break;
                        }

                    case "por":
                        {
                            // Every Portuguese culture is mapped to Brazilian Portuguese.
                            _current_lang = "portuguese-brazilian";
                            ci = "pt-BR";
                            break;
                        }

                }
            }

            // Only the calling thread's formatting and UI culture change, and they change before
            // any file lookup, so they are set even if loading fails below.
            Thread.CurrentThread.CurrentCulture = new CultureInfo(ci);
            Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture;

            try
            {

                // Uses the host process's executable folder, not the folder of this assembly.
                string sAppDir = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName);

                _trans_xml_filename = sAppDir + "\\lang\\" + _current_lang + "\\trans.xml";
                // The english file is used in place of a missing language file, but its own
                // existence is not checked.
                if (!File.Exists(_trans_xml_filename))
                {
                     _trans_xml_filename = sAppDir + "\\lang\\english\\trans.xml";
                }

                _string_translator = new ApiStringTranslation(_trans_xml_filename);

            }
            catch (Exception)
            {
                // Any exception while finding the folder or building the translator makes
                // InitResource return false.
                return false;
            }
            return true;
        }

        public ApiStringTranslation ApiStringTranslator
        {
            get
            {
                // The translator is created on first access when InitLang did not create it.
                if (_string_translator == null)
                {
                    _string_translator = new ApiStringTranslation(_trans_xml_filename);
                }
                return _string_translator;
            }
        }

        public string CurrentLang
        {
            get
            {
                return _current_lang;
            }
        }
    }
}
