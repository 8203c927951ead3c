/*
 * Supplies UI texts by key from one shared dictionary that holds a single language at a time. Init
 * fills that dictionary with the German or English texts and recreates the TL instance, whose
 * indexer then looks keys up; a key with no entry comes back unchanged. ToCSV reloads the
 * dictionary once per language to build a semicolon-separated table of each key with both texts,
 * then reloads the language that was active before. Init has to run before TL is read, since TL
 * stays null until the first call.
 */
using System;
using System.Collections.Generic;

namespace GalveRixLib
{
    public class LNG
    {
        /// <summary>
        /// Assigned only by Init, which creates a fresh instance on every call, so callers should
        /// read TL again rather than keep an instance.
        /// </summary>
        public static LNG TL;
        /// <summary>
        /// Starts as GER, but the dictionary stays empty until Init runs, so SelectedLanguage can
        /// report German while no texts are loaded.
        /// </summary>
        private static LNG.lng selectedLanguage = LNG.lng.GER;

        /// <summary>
        /// Static and shared by every instance and by ToCSV; Init clears and refills it, so only
        /// one language is held at any moment.
        /// </summary>
        private static Dictionary<string, string> lngs =
            new Dictionary<string, string>();

        /// <summary>
        /// Instance indexer over the static dictionary, so the result depends only on the last Init
        /// and not on which LNG instance is used.
        /// </summary>
        public string this[string str]
        {
            get
            {
                // Falls back to the key itself, e.g. TL["_unknown"] returns "_unknown", so a
                // missing text shows the raw key instead of throwing; a null key makes ContainsKey
                // throw ArgumentNullException.
                return lngs.ContainsKey(str) ? lngs[str] : str;
            }
        }

        public static LNG.lng SelectedLanguage
        {
            get
            {
                // Reports the language last passed to Init, or GER before any call.
                return LNG.selectedLanguage;
            }
        }


        public static string ToCSV()
        {

            // Keyed by text key; each value starts as the English text and then grows to
            // "English;German".
            Dictionary<string, string> csv = new Dictionary<string, string>();
            LNG.lng before = selectedLanguage;

            // Init replaces the shared dictionary with one language's texts.
            LNG.Init(LNG.lng.ENG);
            foreach (var l in lngs)
            {
                csv.Add(l.Key, l.Value);
            }

            LNG.Init(LNG.lng.GER);
            foreach (var l in lngs)
            {
                // Every German key must also exist in the English set, or this lookup throws
                // KeyNotFoundException; a key added only in English would keep a row with a single
                // text. The two blocks in Init add the same set of keys.
                csv[l.Key] = csv[l.Key] + ";" + l.Value;
            }
            // The language set before the export is loaded again for the indexer.
            LNG.Init(before);

            // Header row naming the three columns; each following row is key, English, German,
            // e.g. "_welcome;Welcome;Willkommen".
            string txt = "lngString;ENG;GER" + Environment.NewLine;
            foreach (var l in csv)
            {
                // Rows come in the dictionary's enumeration order, and each ends with
                // Environment.NewLine, so the returned text ends with a line break.
                txt += l.Key + ";" + l.Value + Environment.NewLine;
            }

            return txt;
        }

        /// <summary>
        /// Replaces the texts with those of one language.
        /// </summary>
        public static void Init(LNG.lng l)
        {
            TL = new LNG();
            selectedLanguage = l;
            // Clearing first is required because Dictionary.Add throws ArgumentException on a key
            // already present, so a second Init without it would fail on its first text.
            lngs.Clear();
            // A value other than GER or ENG, such as an integer cast to lng, matches neither
            // branch and leaves the dictionary empty, so every lookup returns its key.
            if (l == LNG.lng.GER)
            {
                // Each key may be added only once per block, since Add throws on a duplicate.
                lngs.Add("_welcome", "Willkommen");
                lngs.Add("_user", "Benutzer");
                lngs.Add("_password", "Passwort");
                lngs.Add("_signon", "Anmelden");
                lngs.Add("_sso", "Single Sign-on");
                lngs.Add("_autoFailed", "Automatische Anmeldung fehlgeschlagen");
                lngs.Add("_SignedInAs", "Angemeldet als");

                lngs.Add("_role", "Rolle");


                lngs.Add("_settings", "Einstellungen");
                lngs.Add("_signout", "Abmelden");


                lngs.Add("_ownTasks", "Eigene Aufgaben");
                lngs.Add("_ActivTasks", "Aktive Aufgaben");
                lngs.Add("_SysTasks", "System Aufgaben");
                lngs.Add("_allUsers", "(Alle Benutzer)");
                lngs.Add("_filter", "Filter");

                lngs.Add("_assigned", "Zuständig");

                lngs.Add("_doneTo", "Bearbeiten bis");

                lngs.Add("_catpion", "Aufgabe");
                lngs.Add("_creatred", "Erstellt am");
                lngs.Add("_editBy", "Wird bearbeitet von");
                lngs.Add("_history", "Verlauf");
                lngs.Add("_done", "Abgeschlossen");
                lngs.Add("_tasks", "Aufgabe");
                lngs.Add("_doneUser", "Bearbeitet");

                lngs.Add("_result", "Ergebnis");
                lngs.Add("_comment", "Kommentar");
                lngs.Add("_myComment", "Mein Kommentar");
                lngs.Add("_hint", "Hinweise");

                lngs.Add("_all", "Alle");
                lngs.Add("_attributes", "Attribute");
                lngs.Add("_files", "Dateien");
                lngs.Add("_file", "Datei");
                lngs.Add("_pos", "Positionen");
                lngs.Add("_added", "Hinzugefügt");

                lngs.Add("_cancel", "Abbrechen");
                lngs.Add("_save", "Speichern");

                lngs.Add("_users", "Benutzer");
                lngs.Add("_groups", "Gruppen");

                lngs.Add("_saveChanges", "Änderungen speichern");
                lngs.Add("_changedMsg", "Die Aufgabe wurde bearbeitet, sollen die Änderungen gespeichert werden");

                lngs.Add("_activ", "Aktiv");

                lngs.Add("_deputyCfg", "Vertreter-Konfiguration");
                lngs.Add("_deputy", "Vertreter");
                lngs.Add("_autoOpenNext", "Automatisch nächste Aufgabe öffnen");

                lngs.Add("_maps", "Mappen");
                lngs.Add("_newMap", "Neue Mappe");
                lngs.Add("_newTask", "Neue Aufgabe");
                lngs.Add("_ownMaps", "Nur Eigene Mappen");
                lngs.Add("_description", "Beschreibung");
                lngs.Add("_duplicate", "Duplizieren");

                lngs.Add("_forward", "Weiterleiten");

                lngs.Add("_depTasks", "Aufgaben in Vertretung");

                lngs.Add("_delTask", "Aufgabe löschen");
                lngs.Add("_setFreeTask", "Aufgabe freigeben");

                lngs.Add("_warning", "Achtung");
                lngs.Add("_shouldThis1", "Soll die Aktion");
                lngs.Add("_shouldThis2", "ausgeführt werden?");

                lngs.Add("_invalidAtt", "ungültiger wert bei attribut");
                lngs.Add("_invalidReg", "Ungültiger Regulärer Ausdruck bei Aufgabe");
                lngs.Add("_contactAdmin", "Bitte verständigen sie den Systemadministrator");

                lngs.Add("_maxVal1", "Der Wert darf");
                lngs.Add("_maxVal2", "nicht überschreiten");

                lngs.Add("_srvMsg", "Nachricht vom Server");
                lngs.Add("_signInfailed", "Anmeldung fehlgeschlagen");
                lngs.Add("_openTask", "Öffne Task");

                lngs.Add("_tskEditBy1", "Der Task wird momentan von ");
                lngs.Add("_tskEditBy2", "bearbeitet");
                lngs.Add("_tskUnavailable", "Die Aufgabe ist nicht mehr verfügbar");

                lngs.Add("_selectAtLeast", "Mindestens 1 Benutzer/Gruppe muss aktiviert sein");

                lngs.Add("_shouldThese", "Sollen diese ");
                lngs.Add("_shouldThisUn", "Soll dieses Objekt gelöst werden");
                lngs.Add("_shouldThisDel", "Soll dieses Objekt gelöscht werden");

                lngs.Add("_delete", "Löschen");
                lngs.Add("_delObj", "Objekte gelöscht werden");
                lngs.Add("_unlObj", "Objekte gelöst werden");
                lngs.Add("_shortFileNames", "Eine oder mehrere Dateinamen sind zu lang, und werden ggf. gekürzt");
                lngs.Add("_uncompleteValues", "Nicht alle benötigten Werte wurden korrekt gesetzt");
                lngs.Add("_undChanges", "Änderungen an der aktuellen Mappe verwerfen");
                lngs.Add("_mapEditBy", "Diese Mappe wird zur Zeit von ");
                lngs.Add("_edit", "bearbeitet");
                lngs.Add("_deletFailed", "Mappen können nicht gelöscht werden, da sie in Benutzung sind");

                lngs.Add("_waitForNextTask", "Daten werden geprüft");
                lngs.Add("_noAttachedPositions", "Keine Position verfügbar");
                lngs.Add("_noAttachedFiles", "Keine Dateien verfügbar");

                lngs.Add("_lblConnectedFiles", "Positionszuordnung für:");
                lngs.Add("_lblConnectedPositions", "Dateizuordung");

                lngs.Add("_deleteWorkFlow", "Workflow löschen");


                lngs.Add("_userWariningAutoSignOff", "Änderungen am WorkFlow.Portal erfordern einen Neustart. Speichern sie nicht gesicherte aufgaben - sie werden automatisch abgemeldet in");

            }
            else if (l == LNG.lng.ENG)
            {

                lngs.Add("_welcome", "Welcome");
                lngs.Add("_user", "User");
                lngs.Add("_password", "Password");
                lngs.Add("_signon", "sign-in");
                lngs.Add("_sso", "Single Sign-on");
                lngs.Add("_autoFailed", "Automatic sign-in failed");
                lngs.Add("_SignedInAs", "Logged in as");

                lngs.Add("_role", "role");


                lngs.Add("_settings", "settings");
                lngs.Add("_signout", "log out");


                lngs.Add("_ownTasks", "my tasks");
                lngs.Add("_ActivTasks", "active tasks");
                lngs.Add("_SysTasks", "system tasks");
                lngs.Add("_allUsers", "(all users)");
                lngs.Add("_filter", "Filter");

                lngs.Add("_assigned", "concerned");

                lngs.Add("_doneTo", "Expire date");

                lngs.Add("_history", "history");
                lngs.Add("_done", "completed");
                lngs.Add("_tasks", "task");
                lngs.Add("_doneUser", "edit");

                lngs.Add("_result", "result");
                lngs.Add("_comment", "comment");
                lngs.Add("_myComment", "my comment");
                lngs.Add("_hint", "hint");

                lngs.Add("_attributes", "attributes");
                lngs.Add("_files", "files");
                lngs.Add("_pos", "positions");
                lngs.Add("_file", "file");
                lngs.Add("_added", "added");

                lngs.Add("_cancel", "cancel");
                lngs.Add("_save", "save");

                lngs.Add("_users", "users");
                lngs.Add("_groups", "groups");
                lngs.Add("_all", "all");

                lngs.Add("_saveChanges", "save changes");
                lngs.Add("_changedMsg", "The task was modified, save changes?");

                lngs.Add("_activ", "active");


                lngs.Add("_deputyCfg", "deputy-configuration");
                lngs.Add("_deputy", "deputy");
                lngs.Add("_autoOpenNext", "auto-open next task ");


                lngs.Add("_maps", "maps");
                lngs.Add("_newMap", "new map");
                lngs.Add("_newTask", "new task");
                lngs.Add("_ownMaps", "show own maps");
                lngs.Add("_description", "description");
                lngs.Add("_duplicate", "duplicate");
                lngs.Add("_forward", "forward");

                lngs.Add("_depTasks", "deputy tasks");

                lngs.Add("_delTask", "delete task");
                lngs.Add("_setFreeTask", "release task");

                lngs.Add("_warning", "warning");
                lngs.Add("_shouldThis1", "Perform action: ");
                lngs.Add("_shouldThis2", "?");

                lngs.Add("_invalidAtt", "invalid value");
                lngs.Add("_invalidReg", "invalid regular expression");
                lngs.Add("_contactAdmin", "Please contact administrator");

                lngs.Add("_maxVal1", "Maximum value: ");
                lngs.Add("_maxVal2", "");

                lngs.Add("_srvMsg", "Message from server");
                lngs.Add("_signInfailed", "Sign-in failed");
                lngs.Add("_openTask", "open task");

                lngs.Add("_tskEditBy1", "This task is in edit by:");
                lngs.Add("_tskEditBy2", "");
                lngs.Add("_tskUnavailable", "Task not available");

                lngs.Add("_selectAtLeast", "At least one user/group must selected");

                lngs.Add("_shouldThese", "Sollen diese ");
                lngs.Add("_shouldThisUn", "Soll dieses Objekt gelöst werden");
                lngs.Add("_shouldThisDel", "Soll dieses Objekt gelöscht werden");

                lngs.Add("_delete", "delete");
                lngs.Add("_delObj", "Objekte gelöscht werden");
                lngs.Add("_unlObj", "Objekte gelöst werden");
                lngs.Add("_shortFileNames", "Eine oder mehrere Dateinamen sind zu lang, und werden ggf. gekürzt");
                lngs.Add("_uncompleteValues", "Not all values has been set");
                lngs.Add("_undChanges", "Änderungen an der aktuellen Mappe verwerfen");
                lngs.Add("_mapEditBy", "Diese Mappe wird zur Zeit von ");
                lngs.Add("_edit", "edit");
                lngs.Add("_deletFailed", "Mappen können nicht gelöscht werden, da sie in Benutzung sind");

                lngs.Add("_catpion", "Task");
                lngs.Add("_creatred", "Created");
                lngs.Add("_editBy", "In edit by");

                lngs.Add("_waitForNextTask", "verifying data");
                lngs.Add("_noAttachedPositions", "No positions attached");
                lngs.Add("_noAttachedFiles", "No files attached");

                lngs.Add("_lblConnectedFiles", "Position assignment for:");
                lngs.Add("_lblConnectedPositions", "File assignment");

                lngs.Add("_deleteWorkFlow", "Delete Workflow");


                lngs.Add("_userWariningAutoSignOff", "WorkFlow.Portal changes required to restart the system. Please save all changes  - automatic logout in");

            }

        }
        /// <summary>
        /// Language selector used by Init and SelectedLanguage; GER and ENG are its only distinct
        /// values.
        /// </summary>
        public enum lng
        {
            GER,
            ENG,
            /// <summary>
            /// deu and eng are aliases with the same values as GER and ENG, so lng.deu == lng.GER
            /// is true and Init(lng.eng) loads the English texts.
            /// </summary>
            deu = GER,
            eng = ENG
        }
    }
}
