using Launcher;

namespace OKIJNOEEPCIIPMDPLMDIGMJFDHLNEECMNDAE
{
    /// <summary>
    /// A download provider as the downloader sees it: its ID, active flag and request
    /// subscription, and the queue, progress, start, completion and error notices it relays.
    /// </summary>
    internal interface JBDDNCIALKMEGOMKEJLJAONOAAONFAKHAIHD
    {
        ALHIPNJPHEJDOFLEOEBHOGLCLKIPLGBMHCOF Downloader { get; set; }
        string BPEPJPDBOFOEICAKEDOMOLNHJIAJLCKACAOA();
        void CNJBDHAOMMJDMLJCNNLNKJOJBLFEDAAFKENK(string id);
        void PDAMECBEHKJHCNDPDIKFGNFJFGEJAOPMDLHH(bool isActive);
        void GHGLMEFGIBFADMFCEKMAIFCMIKCHILFOLMJD(ProviderRecivedRequest handler);
        void LGLHHHBPALGBMGDCCIEBAOCKNGIFHHKMMENJ();
        void AKPJLNOLACKEPILOMLHLJJPIJJDPIFGADBDD(long received, float progress);
        void PEBCDKNGJEDPBHKLDGEEAAAJMMHFDJDEHHLL();
        void HLLNBOEKLHFNIECIINBNOMKJCDLNBNMEFKOA(string path);
        void HOMNEIAOMIGACGBJEGMJNPOHMJEACKBPMJOO();
    }
}
