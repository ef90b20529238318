/*
 * Holds the descriptive data of an SSH key: names, a tag and identifier, an encryption and a
 * decryption algorithm, its public-key format and its size. Public methods only read these values
 * back, and subclasses supply the text form through Describe.
 */
using Devart.Cryptography.PKI;
using Devart.Security;
using Devart.Security.Ssh;

namespace Devart.Security.Ssh
{
    internal abstract class SshKeyDescriptor
    {
        public string Name()
        {
            return this.name;
        }

        public string Label()
        {
            return this.label;
        }

        public string Tag()
        {
            return this.tag;
        }

        public SshAlgorithm EncryptionAlgorithm()
        {
            return this.encryptionAlgorithm;
        }

        public SshAlgorithm DecryptionAlgorithm()
        {
            return this.decryptionAlgorithm;
        }

        public PublicKeyFormat KeyFormat()
        {
            return this.keyFormat;
        }

        public string Identifier()
        {
            return this.identifier;
        }

        public int Size()
        {
            return this.size;
        }

        /// <summary>
        /// No constructor or setter here assigns these internal fields, so code elsewhere in the
        /// assembly fills them, and unset ones read as null or 0.
        /// </summary>
        internal string name;

        internal string label;

        internal string tag;

        internal PublicKeyFormat keyFormat;

        internal SshAlgorithm encryptionAlgorithm;

        internal SshAlgorithm decryptionAlgorithm;

        internal string identifier;

        internal int size;

        public abstract string Describe();
    }
}
